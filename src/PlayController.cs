/*
 * Turns touch, mouse and editor keyboard input into fourteen key slots each frame, 0 to 12 for
 * notes and 13 for pitch bend, with 14 meaning no key. Update rebuilds keyPressed from current
 * input, compares it with lastKeyPressed to find press and release edges, and on each edge drives
 * the Synth, the GUI and, outside demo mode, the scoring through EventParser and ScoreController.
 * GetKey maps a screen position to a slot according to the keyboard or drum layout, and in easy
 * mode EasyKey may shift a touch to a neighbouring key. A one-shot callback lets other code hear
 * the next press.
 */
using UnityEngine;

/// <summary>
/// 管理输入事件，调用Synthesizer.cs进行合成，利用scoreController
/// 对游戏的节奏进行判定，并反馈给主机UI
/// </summary>
public class PlayController : MonoBehaviour
{
    /// <summary>
    /// Number of keyboard blocks that produce notes; also the size of keyCorrection.
    /// </summary>
    private const byte keyMapSize = 8;

    /// <summary>
    /// 用一个委托跳出一次性的触屏监听
    /// Key index
    /// </summary>
    public delegate void Callback(byte key);
    public PlayMode mode;

    /// <summary>
    /// 8 keys, 14 true keys(8 + 6)
    /// </summary>
    byte[] keyMap = {
        0, 2, 4, 5, 7, 9, 11, 12
    };
    byte[] drumMap = {
        1, 3, 6, 8
    };
    /// <summary>
    /// Per block, the key chosen by EasyKey while that key stays held; byte.MaxValue marks no
    /// choice yet.
    /// </summary>
    byte[] keyCorrection = new byte[keyMapSize];
    /// <summary>
    /// 14 true keys
    /// </summary>
    bool[] keyPressed = new bool[14];
    /// <summary>
    /// Key state from the previous frame, used to detect press and release edges.
    /// </summary>
    bool[] lastKeyPressed = new bool[14];
    GuiController guiController;
    VoiceController voiceController;
    ScoreController scoreController;
    EventParser eventParser;
    Synth synth;
    Callback playKeyCallBack;
    byte key;
    bool easyKeyboard;

    void Awake()
    {
        Input.multiTouchEnabled = true;
        guiController = GameObject.Find("GUI").GetComponent<GuiController>();
        voiceController = GetComponent<VoiceController>();
        eventParser = GetComponent<EventParser>();
        synth = GetComponent<Synth>();

        // The scene decides the mode: without a "Keyboard" object the drum layout and drum patch
        // are used.
        if (GameObject.Find("Keyboard") != null)
        {
            mode = PlayMode.Keyboard;
        }
        else
        {
            mode = PlayMode.Drum;
            eventParser.SetPatch(MidiConstant.PATCH_DRUM);
        }

        playKeyCallBack = null;
        for (byte i = 0; i <= 13; ++i)
        {
            keyPressed[i] = lastKeyPressed[i] = false;
        }

        for (byte i = 0; i < keyMapSize; ++i)
        {
            keyCorrection[i] = byte.MaxValue;
        }
    }

    void Start()
    {
        scoreController = GameObject.Find("Score Board(Clone)").GetComponent<ScoreController>();

        // Phones get the easy keyboard, which lets EasyKey retarget touches.
        easyKeyboard = !Device.isTablet;
        Debug.Log("easyKeyboard = " + easyKeyboard);
    }

    void OnDisable()
    {
        // Releases any sounding notes so none keep playing while the component is off.
        synth.AllNotesOff();
    }

    void Update()
    {
        // Touch only.
        for (int i = 0; i < Input.touchCount; ++i)
        {
            key = GetKey(Input.touches[i].position);

            // Slot 14 means the touch missed every key and is dropped.
            if (key <= 13)
            {
                keyPressed[key] = true;
            }
        }

        // Keyboard only
        if (Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.OSXEditor)
        {

            // Mouse
            if (Input.touchCount == 0 && Input.GetMouseButton(0))
            {
                // In the editor, the mouse acts as a single touch only while no real touch is
                // present.
                key = GetKey(Input.mousePosition);
                if (key <= 13)
                {
                    keyPressed[key] = true;
                }
            }

            // Pressed
            if (Input.GetKey(KeyCode.Alpha1))
                keyPressed[0] = true;
            // Digit keys 1 to 8 press the eight keyboard slots in keyMap order, and Ctrl presses
            // the bend slot.
            if (Input.GetKey(KeyCode.Alpha2))
                keyPressed[2] = true;
            if (Input.GetKey(KeyCode.Alpha3))
                keyPressed[4] = true;
            if (Input.GetKey(KeyCode.Alpha4))
                keyPressed[5] = true;
            if (Input.GetKey(KeyCode.Alpha5))
                keyPressed[7] = true;
            if (Input.GetKey(KeyCode.Alpha6))
                keyPressed[9] = true;
            if (Input.GetKey(KeyCode.Alpha7))
                keyPressed[11] = true;
            if (Input.GetKey(KeyCode.Alpha8))
                keyPressed[12] = true;
            if ((Input.GetKey(KeyCode.RightControl)) ||
                (Input.GetKey(KeyCode.LeftControl)))
                keyPressed[13] = true;

            // Digits 9 and 0, minus and equals reach the in-between slots 1, 3, 6 and 8.
            if (Input.GetKey(KeyCode.Alpha9))
                keyPressed[1] = true;
            if (Input.GetKey(KeyCode.Alpha0))
                keyPressed[3] = true;
            if (Input.GetKey(KeyCode.Minus))
                keyPressed[6] = true;
            if (Input.GetKey(KeyCode.Equals))
                keyPressed[8] = true;
        }

        for (byte i = 0; i <= 13; ++i)
        {
            // A press edge: the key was up last frame and is down now.
            if (!lastKeyPressed[i] && keyPressed[i])
            {
                if (i == 13)
                {
                    synth.bend = true;
                    guiController.ShowBendOn();
                }
                else
                {
                    // The patch is set per key before NoteOn, so each note sounds with the
                    // instrument EventParser assigns to it.
                    synth.patch = eventParser.GetKeyPatch(i);
                    synth.NoteOn(i);
                    guiController.ShowNoteOn(i);
                }

                if (!LevelController.demo)
                {
                    CheckKeyResult(i);
                }

                lastKeyPressed[i] = true;

                if (playKeyCallBack != null)
                {
                    // The callback is cleared before it is invoked, so it fires once and may
                    // register a new callback from inside.
                    Callback tempCallBack = playKeyCallBack;
                    playKeyCallBack = null;
                    tempCallBack(i);
                }
            }

            // A release edge: the key was down last frame and is up now.
            if (lastKeyPressed[i] && !keyPressed[i])
            {
                if (i == 13)
                {
                    synth.bend = false;
                    guiController.ShowBendOff();
                }
                else
                {
                    synth.NoteOff(i);
                    guiController.ShowNoteOff(i);
                    // Forgetting every block correction that pointed at the released key makes the
                    // next touch on that block choose again.
                    for (byte j = 0; j < keyMapSize; ++j)
                    {
                        if (keyCorrection[j] == i)
                        {
                            keyCorrection[j] = byte.MaxValue;
                        }
                    }
                }


                if (!LevelController.demo)
                {
                    CheckLongKeyRelease(i);
                }

                lastKeyPressed[i] = false;
            }

            // Cleared every frame so that a key stays down only while input keeps reporting it.
            keyPressed[i] = false;
        }
    }

    /// <summary>
    /// 屏幕最底部均匀分为8+1个区域，第0个区域不作为有效按键(虽然有mapping的key)。
    /// 除此之外的区域都映射到相应的key上。区域大小根据屏幕比例进行了调整。
    /// </summary>
    /// <param name="position">screen axis</param>
    byte GetKey(Vector2 position)
    {
        // Positions are normalised to 0..1 of the screen; only the bottom quarter holds keys.
        float axisX = position.x / Screen.width;
        float axisY = position.y / Screen.height;

        if (axisY > 0.25) return 14;

        byte index; // 0 ~ 7
        byte key;

        if (mode == PlayMode.Keyboard)
        {
            // Make key easier to touch.
            if (axisY < 0.04f)
            {
                // The bottom 4% of height is treated as the base row, and higher touches are
                // measured from it.
                axisY = 0;
            }
            else
            {
                axisY = axisY - 0.04f;
            }

            // 10 blocks.
            axisX = 0.5f + (axisX - 0.5f) * (1 + axisY * 3.5f) * Device.screenFactor;
            // X is scaled around the centre, more strongly the higher the touch, then clamped so
            // it lands in one of ten blocks; a value of 1 or more becomes 0.95, which is block 9.
            if (axisX < 0) { axisX = 0f; }
            else if (axisX >= 1) { axisX = 0.95f; }
            index = (byte)(axisX * 10);

            // Block 0 is the bend key; blocks 1 and 2 both map to keyboard index 0, and blocks 3
            // to 9 to indices 1 to 7. Example: x 0.5 with screenFactor 1 gives block 5, index 3,
            // key 5.
            if (index >= 1)
            {
                if (index == 1)
                {
                    index = 0;
                } else {
                    index = (byte)(index - 2);
                }
                if (easyKeyboard)
                {
                    key = EasyKey(index);
                }
                else
                {
                    key = keyMap[index];
                }
            }
            else if (index == 0) { key = 13; }
            else { key = 14; }
        }
        else
        {
            // Drum mode only scales x by screenFactor; anything scaled outside 0..1 is no key.
            axisX = 0.5f + (axisX - 0.5f) * Device.screenFactor;
            if (axisX < 0 || axisX >= 1) { return 14; }

            // index 0~3 for drums.
            index = (byte)(axisX * 4);
            key = 14;

            // Four equal blocks across the scaled width choose a drum slot.
            key = drumMap[index];
        }
        return key;
    }

    /// <summary>
    /// Automatically set three blocks based on the note it presses.
    /// </summary>
    byte EasyKey(byte rawKey)
    {
        // Once a block has a correction, it is reused until the corrected key is released, so
        // holding a block does not jump between keys.
        byte key = keyMap[rawKey];

        if (keyCorrection[rawKey] != byte.MaxValue)
        {
            key = keyCorrection[rawKey];
        }
        else
        {
            // Otherwise the block's own key competes with its right and then its left neighbour by
            // tick from EventParser.GetKeyTick: a smaller non-zero tick wins, and zero loses to
            // any non-zero tick.
            uint tick = eventParser.GetKeyTick(key);
            keyCorrection[rawKey] = key;
            uint tempTick;
            byte tempKey;

            if (rawKey < 7)
            {
                tempKey = keyMap[rawKey + 1];
                tempTick = eventParser.GetKeyTick(tempKey);
                if (tick == 0 && tempTick > 0 || tempTick > 0 && tempTick < tick)
                {
                    keyCorrection[rawKey] = tempKey;
                    key = tempKey;
                    tick = tempTick;
                }
            }

            // The left neighbour is compared against the winner so far, because tick was updated
            // above. Example: own 0, right 480, left 240 gives right first, then left.
            if (rawKey > 0)
            {
                tempKey = keyMap[rawKey - 1];
                tempTick = eventParser.GetKeyTick(tempKey);
                if (tick == 0 && tempTick > 0 || tempTick > 0 && tempTick < tick)
                {
                    keyCorrection[rawKey] = tempKey;
                    key = tempKey;
                }
            }
        }



        return key;
    }

    void CheckKeyResult(byte key)
    {
        // Every press counts as a tap before its judgement is scored and shown.
        KeyResult keyResult = eventParser.CheckKeyResult(key);
        scoreController.AddTap();
        switch (keyResult)
        {
            case KeyResult.Perfect:
                guiController.ShowPerfect(key);
                scoreController.AddPerfect();
                break;

            case KeyResult.Good:
                guiController.ShowGood(key);
                scoreController.AddGood();
                break;

            case KeyResult.Ok:
                guiController.ShowOk(key);
                scoreController.AddOk();
                break;

            case KeyResult.Miss:
                guiController.ShowMiss(key);
                scoreController.AddMiss();
                break;
        }
    }

    void CheckLongKeyRelease(byte key)
    {
        // When EventParser reports this release as ending a long note early, it is shown and
        // scored as a long-note miss with an explosion sound.
        if (eventParser.CheckLongKeyReleased(key))
        {
            voiceController.PlayExplosion();
            guiController.HideLongEffect(key);
            guiController.ShowLongMiss(key);
            scoreController.AddLongMiss();
        }
    }

    public bool KeyIsPressed(byte key)
    {
        // Reflects the state after the last processed frame, not raw current input.
        return lastKeyPressed[key];
    }

    public void RegisterCallBack(Callback func)
    {
        // Replaces any pending callback; it fires on the next press edge of any key.
        playKeyCallBack = func;
    }
}
