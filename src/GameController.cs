/*
 * Runs one play session of a level as a frame-driven state machine over gameState, moving from
 * Start to Play and then through Result (or Broken) to either another Start or Stop. Awake gathers
 * the scene's controllers and creates the level and score objects once, so they persist across
 * scene loads. Start loads the level's MIDI event table, easy or hard, and prepares the keys,
 * lights and score. Each Update then acts on the current state, while resultPage.action and the
 * static LevelController fields decide where a finished or paused session goes next.
 */
using UnityEngine;

public class GameController : MonoBehaviour
{
    private const int leadBeats = 8;
    public GameObject levelObject;
    public GameObject scoreObject;
    private PlayController playController;
    private GuiController guiController;
    private BackgroundController backgroundController;
    private LightController lightController;
    private ScoreController scoreController;
    private AudioController music;
    private VoiceController voice;
    private MidiParser midiParser;
    private EventParser eventParser;
    private StartPage startPage;
    private ResultPage resultPage;
    private GUIText levelName;
    private GameState gameState;

    void Awake()
    {
        Debug.Log(SystemInfo.deviceModel);
        Debug.Log(SystemInfo.deviceType);
        Debug.Log("Resolution: " + Screen.width + ", " + Screen.height);
        // Instantiated copies get the "(Clone)" suffix, so this check finds a copy left from an
        // earlier scene; without it, every reload would add another persistent copy.
        if (GameObject.Find("Level Controller(Clone)") == null)
        {
            levelObject = Instantiate(levelObject, transform.position, Quaternion.identity) as GameObject;
            DontDestroyOnLoad(levelObject);
        }
        playController = GetComponent<PlayController>();
        guiController = GameObject.Find("GUI").GetComponent<GuiController>();
        backgroundController = GameObject.Find("Background").GetComponent<BackgroundController>();
        lightController = GameObject.Find("Light").GetComponent<LightController>();
        if (GameObject.Find("Score Board(Clone)") == null)
        {
            scoreObject = Instantiate(scoreObject, transform.position, Quaternion.identity) as GameObject;
            DontDestroyOnLoad(scoreObject);
        }
        // The lookup goes by name instead of using scoreObject, because when an earlier scene
        // already made the board, scoreObject still holds the unspawned prefab.
        scoreController = GameObject.Find("Score Board(Clone)").GetComponent<ScoreController>();
        music = GetComponent<AudioController>();
        voice = GetComponent<VoiceController>();
        midiParser = GetComponent<MidiParser>();
        eventParser = GetComponent<EventParser>();
        startPage = GameObject.Find("Start Page").GetComponent<StartPage>();
        resultPage = GameObject.Find("Result Page").GetComponent<ResultPage>();
        levelName = GameObject.Find("Level Name").guiText;
    }

    void Start()
    {
        // LevelController.Init runs first because every branch below reads its level, mode and
        // name fields.
        LevelController.Init();
        scoreController.Init();
        guiController.Init();
        levelName.font = LanguageController.levelFont;
        if (LevelController.isHardMode)
        {
            levelName.text = LevelController.levelName;
            // The MIDI file is named after the English level name; the easy branch below adds the
            // " Easy" suffix.
            midiParser.ParseFile(LevelController.GetEnLevelName(LevelController.level));
        }
        else
        {
            levelName.text = LevelController.levelName + " (Easy)";
            midiParser.ParseFile(LevelController.GetEnLevelName(LevelController.level) + " Easy");
        }
        //Cut the long press events
        if (!LevelController.isHardMode)
        {
            // Setting longNote to zero is how easy mode drops long-press notes.
            midiParser.eventTable.longNote = 0;
        }
        //Setup the physics engine with the beat unit
        float unit = 480 / midiParser.eventTable.tempo;
        guiController.SetPhysics(unit);
        eventParser.Reset();
        scoreController.LevelReset();
        backgroundController.FadeIn();
        lightController.ResetLight();
        // A locked level shows no start page and builds no keys, so the Start case in Update moves
        // on in its first frame.
        if (!LevelController.isLocked)
        {
            startPage.Show();
            guiController.AssembleKeys();
        }
        gameState = GameState.Start;
    }

    void Update()
    {
        switch (gameState)
        {
            case GameState.Start:
                //Wait for the start screen complete then play the game
                if (startPage.isDone || LevelController.isLocked)
                {
                    playController.enabled = true;
                    eventParser.enabled = true;
                    if (!LevelController.isLocked)
                    {
                        if (resultPage.action == NextAction.Resume)
                        {
                            music.FadeIn(false);
                        }
                        else
                        {
                            music.Play(false);
                        }
                    }
                    if(!LevelController.demo){
                        scoreController.FadeIn();
                    }
                    gameState = GameState.Play;
                }
                // Pause is checked during the start screen too, so the player can leave before
                // play begins.
                CheckPause();
                break;
            case GameState.Play:
                CheckPause();
                CheckEnd();
                break;
            // Only OnApplicationPause sets this state, after the app comes back; its music is
            // already stopped, so only the score and result page need changing.
            case GameState.Broken:
                //Hide the screen if the game is broken
                if(!LevelController.demo){
                    scoreController.FadeOut();
                }
                resultPage.Show();
                gameState = GameState.Result;
                break;
            case GameState.Result:
                //Wait for the print screen complete
                //Decide what to do in next stage
                if (resultPage.isDone)
                {
                    // Notes are cleared before any action, including those frozen by PauseNotes.
                    guiController.DeleteNotes();
                    switch (resultPage.action)
                    {
                        case NextAction.Home:
                            //Jump to the next level if it not the last one
                            if (eventParser.isEnded && scoreController.lastPlayPassed && !LevelController.demo && LevelController.level < LevelController.maxLevel)
                            {
                                LevelController.MoveToNextLevel();
                            }
                            LevelController.LoadHome();
                            gameState = GameState.Stop;
                            break;
                        case NextAction.Resume:
                        case NextAction.Again:
                            // Both paths reset the parser, and Resume then calls
                            // eventParser.Resume and keeps the score through ResumeReset, while
                            // Again clears it with LevelReset.
                            eventParser.Reset();
                            if (resultPage.action == NextAction.Resume)
                            {
                                eventParser.Resume();
                                scoreController.ResumeReset();
                            }
                            else
                            {
                                scoreController.LevelReset();
                            }
                            backgroundController.FadeIn();
                            lightController.ResetLight();
                            if (!LevelController.isLocked)
                            {
                                startPage.Show();
                                guiController.AssembleKeys();
                            }
                            // Bright follows ResetLight so that a room dimmed by ShowBadPlay is
                            // lit again for the new attempt.
                            lightController.Bright();
                            gameState = GameState.Start;
                            break;
                        case NextAction.Next:
                            LevelController.LoadNextLevel();
                            // No case handles Stop, so Update does nothing more until the loaded
                            // scene replaces this object.
                            gameState = GameState.Stop;
                            break;
                        default:
                            break;
                    }
                }
                break;
        }//switch
    }

    /// <summary>
    /// Going to the background stops everything at once; on return, only a game that was in Play is
    /// sent to Broken to show the result page.
    /// </summary>
    void OnApplicationPause(bool paused)
    {
        //Stop the playing if the game is interrupted
        if (paused)
        {
            Debug.Log("Game is broken !");
            eventParser.enabled = false;
            music.Stop();
            guiController.DeleteNotes();
            guiController.DeletePrizes();
            playController.enabled = false;
        }
        else
        {
            //Back into the pausing screen when playing
            if (gameState == GameState.Play)
            {
                gameState = GameState.Broken;
            }
        }
    }

    private void CheckEnd()
    {
        // Once the parser ends, the state becomes Result, so this block runs once for each play.
        if (eventParser.isEnded)
        {
            guiController.DeletePrizes();
            //Pause the game
            playController.enabled = false;
            music.FadeOut();
            if(!LevelController.demo){
                scoreController.FadeOut();
            }
            resultPage.Show();
            gameState = GameState.Result;
        }
    }

    //Check the pause button
    private void CheckPause()
    {
        Vector2 rel;
        for (int i = 0; i < Input.touchCount; i++)
        {
            rel = Input.touches[i].position;
            // Positions are divided by the screen size, and Unity's screen origin is the
            // bottom-left, so the button is the top-left tenth. For example, a touch at (100, 700)
            // on a 1280x720 screen gives 0.078 and 0.97 and pauses the game.
            float x = rel.x / Screen.width;
            float y = rel.y / Screen.height;
            if (x <= 0.1 && y >= 0.9)
            {
                Pause();
            }
        }
        //For debug in PC simulator
        if (Input.touchCount == 0 && Input.GetMouseButtonDown(0))
        {
            rel = Input.mousePosition;
            float x = rel.x / Screen.width;
            float y = rel.y / Screen.height;
            if (x <= 0.1 && y >= 0.9)
            {
                Pause();
            }
        }
    }

    //Open the pausing dialog
    private void Pause()
    {
        // The start page is hidden because pausing can happen during the Start state. The notes
        // are frozen rather than deleted here, and the result page then picks what happens next.
        startPage.Hide();
        //Pause the game
        eventParser.enabled = false;
        playController.enabled = false;
        guiController.PauseNotes();
        guiController.DeletePrizes();
        music.FadeOut();
        if(!LevelController.demo){
            scoreController.FadeOut();
        }
        resultPage.Show();
        gameState = GameState.Result;
    }

    public void ShowBadPlay()
    {
        // The isBadPlay flag makes repeated calls harmless: the light dims and the music goes
        // quiet only when play first turns bad.
        if (eventParser.isBadPlay)
        {
            return;
        }
        eventParser.isBadPlay = true;
        lightController.Dim();
        music.Quite();
    }

    public void ShowGoodPlay()
    {
        // This mirrors ShowBadPlay: it acts only when leaving the bad state, and the good voice
        // plays once for each recovery.
        if (!eventParser.isBadPlay)
        {
            return;
        }
        eventParser.isBadPlay = false;
        lightController.Bright();
        music.Loud();
        voice.PlayGoodVoice();
    }
}
