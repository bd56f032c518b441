/*
 * Drives the visuals of a rhythm game scene. Awake finds scene objects, builds per-key tag and
 * effect sets for keys 0 to 13 and a pool of 64 note objects, then disables the component.
 * SetPhysics computes a launch velocity and a global gravity, and MakeNote launches notes with
 * them, so SetPhysics must run before notes are made or GetNoteTime is read. Reminder highlights
 * and long-key effects are reference counted per key, so each Show call should be balanced by a
 * Hide. Update only runs during the key assembly animation started by AssembleKeys, and isDone
 * reports when that animation has finished.
 */
using System.Collections.Generic;
using UnityEngine;


public class GuiController : MonoBehaviour
{
	// constants
	private const float keyMoveTime = 1.5f;
	private const float keyDiffTime = 0.15f;
	private const float keyMoveY = -10f;
	private const int notePoolSize = 64;
	private const int tagPoolSize = 14;

	// variables

	// colors used to indicate same key
	public Color[] keyColor = new Color[14];

	public Transform effectLongKey;
	public Transform effectLongMiss;
	public Transform effectHit;

	public bool paused = false;


	private PlayController playController;
	private LightController lightController;

	private Vector3 defaultNotePos = new Vector3(0f, 6f, 10.5f);
	private Vector3 defaultTagPos = new Vector3(0f, -0.25f, 0.5f);
	/// <summary>
	/// Keyboard-mode x offsets added to the default note, tag and effect positions, indexed by the
	/// same key byte the public methods take.
	/// </summary>
	private float[] keyPos = new float[] { -0.35f, 1f, -0.21f, 1f, -0.07f, 0.07f, 1f, 0.21f, 1f, 0.35f, 1f, 0.49f, 0.63f, -0.63f };
	private float[] drumPos = new float[] { 1f, -0.5f, 1f, -0.15f, 1f, 1f, 0.15f, 1f, 0.5f, 1f, 1f, 1f, 1f, 1f };	// drum keys drifts on x-axis too when in collision
	private Transform[] keyEffectLongKey = new Transform[14];
	private Transform[] keyEffectLongMiss = new Transform[14];
	private Transform[] keyEffectHit = new Transform[14];
	private GameObject[] keyModel = new GameObject[14];
	/// <summary>
	/// Holds the 13 models moved by the assembly animation, including the _plus keys, whereas
	/// keyModel only holds models that react to presses and reminders; null slots there are
	/// skipped.
	/// </summary>
	private GameObject[] keyAssemblyModel = new GameObject[13];
	private Color[] orgKeyColor = new Color[14];
	/// <summary>
	/// A key stays highlighted, or its long-key particles keep playing, until every Show call on it
	/// has been matched by a Hide.
	/// </summary>
	private int[] keyReminderCount = new int[14];
	private int[] longEffectCount = new int[14];

	private int notePoolIndex;
	/// <summary>
	/// Reused round robin through notePoolIndex instead of instantiating notes during play.
	/// </summary>
	private GameObject[] notePool = new GameObject[notePoolSize];
	private GameObject[] tagPool = new GameObject[tagPoolSize];
	private Vector3[] orgKeyPos = new Vector3[13];

	private Material displayMaterial;
	private GameObject keyboard;
	private GameObject drum;
	private GameObject noteTemplate;
	private GameObject gradeMiss;
	private GameObject tagTextTemplate;
	private GameObject prizeTemplate;

	private Vector3 targetNotePos;
	private Vector3 initVelocity;
	/// <summary>
	/// Velocities saved per note by PauseNotes and read back by ResumeNotes.
	/// </summary>
	private Dictionary<GameObject, Vector3> velocity = new Dictionary<GameObject, Vector3>();

	private Color colorText;
	private Color colorDisplayFull;
	private Color colorDisplayClear;

	private float timeHalfBeat;

	/// <summary>
	/// Seconds left in the assembly animation; AssembleKeys sets it to 3.3 and Update counts it
	/// down.
	/// </summary>
	private float time;
	private float keyAccelerationY;	// initial y acceleration with physics formula a = 2s / t^2


	private void Awake()
	{
		// Both controllers are looked up by object name, so the scene needs objects called Game
		// Controller and Light that carry these components.
		playController = GameObject.Find("Game Controller").GetComponent<PlayController>();
		lightController = GameObject.Find("Light").GetComponent<LightController>();

		keyboard = GameObject.Find("Keyboard");
		drum = GameObject.Find("Drum");
		noteTemplate = GameObject.Find("Note");
		tagTextTemplate = GameObject.Find("Effect/Tag Text");
		prizeTemplate = GameObject.Find("Effect/Prize");

		// initiallized invisible in play scene
		Vector3 pos = noteTemplate.transform.position;
		pos.z = -1;
		noteTemplate.transform.position = pos;


		// load effect sets
		{
			Vector3 newPos;
			// Each key gets its own tag, long-key effect, long-miss effect and hit effect. In
			// keyboard mode the long effects use only 60% of the key offset, so key 0 moves them
			// by -0.21 but its hit effect by -0.35.
			for (int i = 0; i <= 13; i++) {
				// shift particle effects on the x-axis
				newPos = effectLongKey.position;
				if (playController != null) {
					if (playController.mode == PlayMode.Keyboard)
						newPos.x += keyPos[i] * 0.6f;
					else
						newPos.x += drumPos[i];
				}

				// tag text
				tagPool[i] = Instantiate(tagTextTemplate, defaultTagPos, Quaternion.identity) as GameObject;
				// Tags start invisible; MakeTag turns the renderer on.
				tagPool[i].renderer.enabled = false;

				// key effect: long-key
				keyEffectLongKey[i] = Instantiate(effectLongKey, newPos, Quaternion.identity) as Transform;
				keyEffectLongKey[i].particleSystem.Stop();

				// key effect: long-miss
				keyEffectLongMiss[i] = Instantiate(effectLongMiss, newPos, Quaternion.identity) as Transform;
				keyEffectLongMiss[i].particleSystem.Stop();


				// shift particle effects on the x-axis
				newPos = effectHit.position;
				if (playController != null) {
					if (playController.mode == PlayMode.Keyboard)
						newPos.x += keyPos[i];
					else
						newPos.x += drumPos[i];
				}
				keyEffectHit[i] = Instantiate(effectHit, newPos, Quaternion.identity) as Transform;
				keyEffectHit[i].gameObject.SetActive(false);

				// debug ui
				keyReminderCount[i] = 0;
				longEffectCount[i] = 0;
				
				enabled = false;
			}
		}


		// load note pool
		for (int i = 0; i < notePoolSize; i++)
		{
			notePool[i] = Instantiate(noteTemplate, defaultNotePos, Quaternion.identity) as GameObject;
			// This tag is how PauseNotes, ResumeNotes and DeleteNotes find the pooled notes.
			notePool[i].tag = "NoteClone";
			notePool[i].SetActive(false);
		}
		notePoolIndex = 0;


		// find material
		if (GameObject.Find("display") != null)
		{
			displayMaterial = GameObject.Find("display").renderer.material;
			colorDisplayFull = displayMaterial.color;
			colorDisplayClear = colorDisplayFull;
			// colorDisplayClear is the display color with alpha 0, and it is the other end of the
			// fade in UpdateRhymeUI.
			colorDisplayClear.a = 0f;
		}

		// find models
		if (keyboard != null)
		{
			keyModel[0] = GameObject.Find("keyC");
			keyModel[2] = GameObject.Find("keyD");
			keyModel[4] = GameObject.Find("keyE");
			keyModel[5] = GameObject.Find("keyF");
			keyModel[7] = GameObject.Find("keyG");
			keyModel[9] = GameObject.Find("keyA");
			keyModel[11] = GameObject.Find("keyB");
			keyModel[12] = GameObject.Find("keyC_high");
			keyModel[13] = GameObject.Find("wheel");

			for (int i = 0; i <= 13; i++) {
				if (keyModel[i] != null) {
					orgKeyColor[i] = keyModel[i].renderer.material.color;
				}
			}

			keyAssemblyModel[0] = GameObject.Find("keyC");
			keyAssemblyModel[1] = GameObject.Find("keyC_plus");
			keyAssemblyModel[2] = GameObject.Find("keyD");
			keyAssemblyModel[3] = GameObject.Find("keyD_plus");
			keyAssemblyModel[4] = GameObject.Find("keyE");
			keyAssemblyModel[5] = GameObject.Find("keyF");
			keyAssemblyModel[6] = GameObject.Find("keyF_plus");
			keyAssemblyModel[7] = GameObject.Find("keyG");
			keyAssemblyModel[8] = GameObject.Find("keyG_plus");
			keyAssemblyModel[9] = GameObject.Find("keyA");
			keyAssemblyModel[10] = GameObject.Find("keyA_plus");
			keyAssemblyModel[11] = GameObject.Find("keyB");
			keyAssemblyModel[12] = GameObject.Find("keyC_high");

			// store org positions for assembly
			for (int i = 0; i < 13; i++) {
				// These are the resting positions that AssembleKeys offsets from and Update
				// returns to, so all 13 key models must exist whenever the keyboard does.
				orgKeyPos[i] = keyAssemblyModel[i].transform.localPosition;
			}
		}

		if (drum != null)
		{
			keyModel[1] = GameObject.Find("cymbal1");
			keyModel[3] = GameObject.Find("drum1");
			keyModel[6] = GameObject.Find("drum2");
			keyModel[8] = GameObject.Find("cymbal2");

			orgKeyColor[1] = keyModel[1].renderer.material.color;
			orgKeyColor[3] = keyModel[3].renderer.material.color;
			orgKeyColor[6] = keyModel[6].renderer.material.color;
			orgKeyColor[8] = keyModel[8].renderer.material.color;
		}


		// padding gui
		foreach (GUITexture texture in GetComponentsInChildren<GUITexture>())
		{
			Vector3 scale = texture.transform.localScale;
			scale.x /= Device.screenFactor;
			texture.transform.localScale = scale;

			Rect rect = texture.pixelInset;
			// The x inset is scaled by the ratio of the actual screen width to the reference width
			// and then truncated to an integer.
			rect.x = (int)(rect.x * (Screen.width / Device.referenceScreenWidth));
			texture.pixelInset = rect;

			// All GUI textures other than these two start hidden.
			if (texture.name != "Pause Button" && texture.name != "Tutorial Pointer") {
				texture.enabled = false;
			}
		}

		foreach (GUIText text in GetComponentsInChildren<GUIText>())
		{
			text.fontSize = (int)(text.fontSize * Device.fontSizeRatio);
		}
		prizeTemplate.guiText.fontSize = (int)(prizeTemplate.guiText.fontSize * Device.fontSizeRatio);


		// physics constants
		keyAccelerationY = 2f * keyMoveY / (keyMoveTime * keyMoveTime);


		time = 0f;
		paused = false;
		// Update does nothing until AssembleKeys enables the component.
		enabled = false;

	}


	private void Update()
	{
		if (time > 0)
		{
			time -= Time.deltaTime;

			for (int i = 0; i < 13; i++)
			{
				// Key i starts falling keyDiffTime × (12 − i) seconds after the animation begins:
				// key 0 at once and key 12 after 1.8 s. For 0 < sub_time < 1.5 its height is orgY
				// + 4.44 × sub_time², which equals the +10 raise at 1.5 and the resting position
				// at 0. Keys whose sub_time is still at least 1.5 stay raised.
				float sub_time = time - keyDiffTime * (13 - 1 - i);
				if (sub_time < keyMoveTime && sub_time > 0)
				{
					Vector3 new_pos = orgKeyPos[i];
					new_pos.y -= keyAccelerationY * sub_time * sub_time / 2f;
					keyAssemblyModel[i].transform.localPosition = new_pos;
				}
				else if (sub_time <= 0)
				{
					// Snapping to the stored position removes whatever offset the last frame's
					// step left behind.
					keyAssemblyModel[i].transform.localPosition = orgKeyPos[i];
				}
			}
			if (time <= 0)
			{
				// Disabling the component is what makes isDone true.
				enabled = false;
			}

		}

	}


	// public functions
	public void Init()
	{
		GUIText demoText = GameObject.Find("Demo Text").guiText;
		// The demo notice is shown only while the level is locked.
		if (LevelController.isLocked)
		{
			demoText.text = LanguageController.demoNoteString;
			demoText.enabled = true;
		}
		else
		{
			demoText.enabled = false;
		}
	}

	public void UpdateRhymeUI(float time)
	{
		// display fade
		if (displayMaterial != null && playController != null)
		{
			// The display alpha follows one full beat: it fades from full to clear over the first
			// half beat and back over the second. With timeHalfBeat 0.25 and time 1.1,
			// display_time is 0.1 and the color is 40% of the way to clear.
			float display_time = time % (timeHalfBeat * 2f);
			if (display_time < timeHalfBeat) {
				displayMaterial.color = Color.Lerp(colorDisplayFull, colorDisplayClear, display_time / timeHalfBeat);
			} else {
				displayMaterial.color = Color.Lerp(colorDisplayClear, colorDisplayFull, (display_time - timeHalfBeat) / timeHalfBeat);
			}
		}

		lightController.UpdateLight(time);
	}


	// methods related calling animation
	public void AssembleKeys()
	{
		if (keyboard == null || !keyboard.activeSelf)
			return;

		for (int i = 0; i < 13; i++) {
			Vector3 new_pos = orgKeyPos[i];
			// Subtracting keyMoveY (-10) raises each key 10 units above its resting position
			// before the fall.
			new_pos.y -= keyMoveY;
			keyAssemblyModel[i].transform.localPosition = new_pos;
		}

		// 0.15 × 12 + 1.5 = 3.3 s, which is long enough for key 12 to start last and still finish
		// its fall.
		time = keyDiffTime * (13 - 1) + keyMoveTime;
		enabled = true;
	}



	// methods related to notes
	public void SetTimeHalfBeat(float time)
	{
		timeHalfBeat = time;
		// Forwarded so the light rotation follows the same tempo.
		lightController.SetTimeHalfBeat(time);
	}


	// related to forece/gravity calc
	public float GetNoteTime()
	{
		// t = s_z / v_-z
		return (defaultNotePos.z - targetNotePos.z) / (initVelocity.z * -1f);
	}


	/// <summary>
	/// Picks a z speed and a y acceleration so that a note launched from defaultNotePos reaches the
	/// Note Target after zt seconds. For zt 2 and a target at (0, 0, 0.5): vz is 5, ay is 2.5 and
	/// vy0 is 5.5. The launch velocity is then (0, -5.5, -5), and y after 2 s is 6 − 11 + 2.5 × 4 /
	/// 2 = 0.
	/// </summary>
	public void SetPhysics(float zt)
	{
		// find target
		targetNotePos = GameObject.Find("Note Target").transform.position;

		// v_z = s_z / t
		float vz = (defaultNotePos.z - targetNotePos.z) / zt;

		// a_y = v_z / t
		float ay = vz / zt;

		// v_y0 = s_y / t + a_y * t / 2
		float vy0 = ((defaultNotePos.y - targetNotePos.y) / zt) + ((ay * zt) / 2f);

		initVelocity = new Vector3(0f, vy0 * -1f, vz * -1f);
		// Physics.gravity is global, so this acceleration applies to every rigidbody in the scene
		// that uses gravity.
		Physics.gravity = new Vector3(0f, ay, 0f);
	}


	public void MakeNote(byte key, bool isLong)
	{
		// key is a byte, so only the upper bound needs checking.
		if (key > 13) {
			Debug.LogError("<MakeNote> key out of range: " + key);
			return;
		}

		Vector3 my_pos = defaultNotePos;

		// shift notes of pressure keys
		if (playController.mode == PlayMode.Keyboard)
			my_pos.x += keyPos[key];
		else
			my_pos.x += drumPos[key];

		GameObject go = notePool[notePoolIndex];
		// After 64 notes the oldest pool entry is reused, even if it is still in flight.
		notePoolIndex = (++notePoolIndex < notePoolSize) ? notePoolIndex : 0;
		go.transform.position = my_pos;
		// Gravity is switched back on because PauseNotes may have turned it off on this pooled
		// object.
		go.rigidbody.useGravity = true;
		go.rigidbody.velocity = initVelocity;
		go.renderer.materials[0].color = keyColor[key];
		go.SetActive(true);

		// change color of trail
		ParticleAnimator trailPartAnimator = go.GetComponentInChildren<ParticleAnimator>();
		if (trailPartAnimator != null)
		{
			Color[] colors = trailPartAnimator.colorAnimation;
			colors[0] = keyColor[key];
			trailPartAnimator.colorAnimation = colors;
		}

		// hide note head particles if it is long note
		ParticleSystem partSystem = go.GetComponentInChildren<ParticleSystem>();
		if (!isLong)
		{
			partSystem.Stop();
		}
	}

	public void PauseNotes()
	{
		GameObject[] objs = GameObject.FindGameObjectsWithTag("NoteClone");
		Vector3 zero = new Vector3(0f, 0f, 0f);
		foreach (GameObject obj in objs)
		{
			if (obj.activeSelf)
			{
				// Only notes still under gravity save their velocity, so a second pause does not
				// overwrite the saved value with zero.
				if (obj.rigidbody.useGravity)
				{
					// Each note keeps its own velocity: gravity has changed it since its own launch.
					velocity[obj] = obj.rigidbody.velocity;
				}
				obj.rigidbody.velocity = zero;
				obj.rigidbody.useGravity = false;
			}
		}
		paused = true;
	}

	public void ResumeNotes()
	{
		GameObject[] objs = GameObject.FindGameObjectsWithTag("NoteClone");
		foreach (GameObject obj in objs)
		{
			if (obj.activeSelf)
			{
				// Restores the velocity saved at the last pause.
				obj.rigidbody.velocity = velocity[obj];
				obj.rigidbody.useGravity = true;
			}
		}
		paused = false;
	}

	public void DeleteNotes()
	{
		GameObject[] objs = GameObject.FindGameObjectsWithTag("NoteClone");
		foreach (GameObject obj in objs)
		{
			// set as inactive will not collide
			obj.SetActive(false);

			// update render data: change position even the object is disabled
			obj.transform.position = obj.transform.position;
		}

		// reset key states
		for (byte i = 0; i <= 13; i++)
		{
			keyReminderCount[i] = 0;
			longEffectCount[i] = 0;
			ShowNoteOff(i);
			HideLongEffect(i);
		}
	}


	// prize methods
	public void MakePrize(float waitTime = 0f)
	{
		GameObject go = Instantiate(prizeTemplate, prizeTemplate.transform.position, Quaternion.identity) as GameObject;
		go.tag = "PrizeClone";
		// A zero waitTime leaves the PrizeController's own wait setting untouched.
		if (waitTime != 0f)
		{
			go.GetComponent<PrizeController>().SetWaitTime(waitTime);
		}
		go.GetComponent<PrizeController>().enabled = true;
	}

	public void DeletePrizes()
	{
		GameObject[] objs = GameObject.FindGameObjectsWithTag("PrizeClone");
		foreach (GameObject obj in objs)
		{
			obj.GetComponent<PrizeController>().Hide();
		}
	}


	// key assemblie methods
	public void ShowReminder(byte key)
	{
		if (keyModel[key] == null)
			return;

		keyReminderCount[key]++;
		keyModel[key].renderer.material.color = keyColor[key];
	}

	public void HideReminder(byte key)
	{
		if (keyModel[key] == null)
			return;
		
		// The count is decremented first, and the key only returns to the color stored in Awake
		// once it reaches zero.
		if (--keyReminderCount[key] <= 0)
		{
			keyReminderCount[key] = 0;	// fix possible negative count
			keyModel[key].renderer.material.color = orgKeyColor[key];
		}
	}

	public void ShowLongEffect(byte key)
	{
		if (playController == null)
			return;

		// The count rises even if the particles are already playing; they only stop when matching
		// HideLongEffect calls bring the count back to zero.
		longEffectCount[key]++;
		keyEffectLongKey[key].particleSystem.Play(false);
	}

	public void HideLongEffect(byte key)
	{
		if (--longEffectCount[key] <= 0)
		{
			longEffectCount[key] = 0;
			keyEffectLongKey[key].particleSystem.Stop();
		}
	}


	// guitar keyboard assemblie methods
	public void ShowNoteOn(byte key)
	{
		if (keyModel[key] == null)
			return;

		// press down only
		Vector3 angles = keyModel[key].transform.eulerAngles;
		// A 3 degree tilt on x shows the key as pressed, and the other angles are kept.
		angles.x = 3;
		keyModel[key].transform.eulerAngles = angles;
	}

	public void ShowNoteOff(byte key)
	{
		if (keyModel[key] == null)
			return;

		Vector3 angles = keyModel[key].transform.eulerAngles;
		angles.x = 0;
		keyModel[key].transform.eulerAngles = angles;
		// Releasing a key also releases one reminder on it.
		HideReminder(key);
	}

	public void ShowBendOn()
	{
		if (keyModel[13] == null)
			return;

		Vector3 angles = keyModel[13].transform.eulerAngles;
		// Slot 13 is the wheel model; a -30 degree tilt shows the bend.
		angles.x = -30;
		keyModel[13].transform.eulerAngles = angles;
	}

	public void ShowBendOff()
	{
		if (keyModel[13] == null)
			return;

		Vector3 angles = keyModel[13].transform.eulerAngles;
		angles.x = 0;
		keyModel[13].transform.eulerAngles = angles;
		HideReminder(13);
	}



	// effect methods
	public void ShowHit(byte key)
	{
		keyEffectHit[key].gameObject.SetActive(false);
		// Deactivating first means the activation takes effect even when the hit effect is still
		// active from an earlier hit.
		keyEffectHit[key].gameObject.SetActive(true);
	}

	private void MakeTag(byte key, string str)
	{
		Vector3 pos = defaultTagPos;
		// Each key has a single tag object, so a new grade on the same key replaces the previous
		// one.
		GameObject go = tagPool[key];

		if (playController.mode == PlayMode.Keyboard)
			pos.x += keyPos[key];
		else
			pos.x += drumPos[key];

		go.transform.position = pos;
		go.renderer.enabled = true;	// turn renderer on in case of LongMiss
		go.GetComponent<TagController>().Tag(str);	// restart the animation
	}

	public void ShowLong(byte key)
	{
		// A long note that is held through shows Perfect without the hit effect.
		MakeTag(key, "Perfect");
	}

	public void ShowPerfect(byte key)
	{
		MakeTag(key, "Perfect");
		ShowHit(key);
	}

	public void ShowGood(byte key)
	{
		MakeTag(key, "Good");
		ShowHit(key);
	}

	public void ShowOk(byte key)
	{
		MakeTag(key, "Ok");
		ShowHit(key);
	}

	public void ShowMiss(byte key)
	{
		MakeTag(key, "Miss");
	}

	public void ShowLongMiss(byte key)
	{
		MakeTag(key, "Miss");
		keyEffectLongMiss[key].particleSystem.Play(false);
	}



	// misc
	public bool isDone
	{
		get { return !enabled; }
	}

	public void SelectKeyboard()
	{
		// Only one of the two instrument models is active at a time.
		if (drum != null) drum.SetActive(false);
		if (keyboard != null) keyboard.SetActive(true);
	}

	public void SelectDrum()
	{
		if (keyboard != null) keyboard.SetActive(false);
		if (drum != null) drum.SetActive(true);
	}
}
