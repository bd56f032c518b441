/*
 * Drives one playthrough of a note chart. On each fixed step it turns real time since start into a
 * tick and walks the chart's events with four independent cursors: one spawns falling notes, one
 * shows reminders, one arms keys to be judged and one plays events itself in demo mode. Armed
 * notes are queued per key in an ArmedKeyPool. Player input comes back through CheckKeyResult and
 * CheckLongKeyReleased, while CheckMiss and CheckLongPlay retire notes whose window has passed.
 * Reset loads the table and the derived tick values everything else uses. Enabling the component
 * then starts play from zero, from the last pause point after Resume, or from a fixed section for
 * locked levels.
 */
using UnityEngine;

public class EventParser : MonoBehaviour 
{
	/// <summary>
	/// Beat divisors for the timing windows: a window is ticksPerBeat divided by the divisor, so a
	/// larger number means a narrower window.
	/// </summary>
	const byte beatRemind = 1;
	const byte beatPerfect = 6;
	const byte beatGood = 3;
	const byte beatOk = 2;

	const byte maxDrumKey = 5;

	public EventTable eventTable;
	public float beatLong = 2.0f;
	public bool isBadPlay = false;
	
	public float playEndDelayTime = 2.0f;
	public float demoEndDelayTime = 4.0f;
	
	public float lockedDemoStartTime = 60f;
	public float lockedDemoEndTime = 70f;
		
	PlayController playController;
	GuiController guiController;
	GuageController guageController;
	VoiceController voiceController;
	ScoreController scoreController;
	Synth synth;
	AudioController music;
	
	ArmedKeyPool armedKeyPool = new ArmedKeyPool();
	
	uint ticksPerSecond;
	uint ticksPerMeasure;
	uint tickLong;
	uint tickMakeNote;
	uint tickRemind;
	uint tickPerfect;
	uint tickGood;
	uint tickOk;
	uint tickPlayed;
	uint tickOfMeasure;
	
	float timeStart;
	float timePause;
	float timePlayed;
	float timeEnd;
	float timeTotal;
	float timeAdvance;

	uint indexMakeNote;
	uint indexRemind;
	uint indexArm;
	uint indexDemo;
	bool demo;
	bool lockedDemo;
	bool resume;
	bool end;
	
	void Awake ()
	{
		guiController = GameObject.Find("GUI").GetComponent<GuiController>();
		guageController = GameObject.Find("GUI").GetComponent<GuageController>();
		voiceController = GameObject.Find("Game Controller").GetComponent<VoiceController>();
		
		synth = GetComponent<Synth>();
		music = GetComponent<AudioController>();
		playController = GetComponent<PlayController>();
		
		// Stays idle until another component enables it; OnEnable then picks the starting point.
		enabled = false;
	}
	
	void Start ()
	{
		if (GameObject.Find("Score Board(Clone)") != null) {
			scoreController = GameObject.Find("Score Board(Clone)").GetComponent<ScoreController>();
		}
	}
	
	void OnEnable( )
	{
		lockedDemo = false;
		
		if (playController == null) {
			demo = true;
		} else {
			demo = LevelController.demo;
			if (LevelController.isLocked) {
				lockedDemo = true;
			}
		}

		// MoveTo puts every cursor at the first event at or after the pause point, and timePlayed
		// restarts one note lead time earlier so those notes spawn with their full approach. For
		// example, a pause at 30 s with a 2 s lead time sets both music and timePlayed to 28 s;
		// the cap keeps the start from going below zero.
		if (resume) {
			MoveTo(timePause);
			timeAdvance = guiController.GetNoteTime();
			if (timeAdvance > timePause) timeAdvance = timePause;
			music.SetTime(timePause - timeAdvance);
			timeStart = Time.realtimeSinceStartup - (timePause - timeAdvance);
		} else if (lockedDemo) {
			MoveTo(lockedDemoStartTime);
			timeAdvance = guiController.GetNoteTime();
			if (timeAdvance > lockedDemoStartTime) timeAdvance = lockedDemoStartTime;
			music.SetTime(lockedDemoStartTime);
			timeStart = Time.realtimeSinceStartup - (lockedDemoStartTime - timeAdvance);
			timePause = 0;
		} else {
			timePause = 0;
			timeAdvance = 0;
			music.SetTime(0);
			timeStart = Time.realtimeSinceStartup;
		}
	}
	
	void OnDisable()
	{
		// Keeps the furthest point reached since the last fresh start, so the next resume goes back
		// to it.
		if (timePlayed > timePause) {
			timePause = timePlayed;
		}
	}
	
	void FixedUpdate ()
	{
		// Time is measured from realtimeSinceStartup against timeStart and then converted to chart
		// ticks, e.g. 1.5 s at 960 ticks per second is tick 1440.
		timePlayed = Time.realtimeSinceStartup - timeStart;
		tickPlayed = (uint)(timePlayed * ticksPerSecond);
		
		if (lockedDemo) {
			if (music.isPlaying == false) {
				if (timePlayed >= lockedDemoStartTime) {
					music.FadeIn(false);
				}
			} else if (timePlayed >= lockedDemoEndTime) {
				music.FadeOut();
				guiController.DeleteNotes();
				end = true;
				enabled = false;
				return;
			}	
		}

		if (playController != null) {
			CheckMakeNote();
			CheckRemind();
		} 
		
		// Demo mode only arms notes and then plays them itself. Real play retires expired notes
		// before arming new ones.
		if (demo) {
			CheckArm();
			CheckDemo();
		} else {
			CheckMiss();
			if (LevelController.isHardMode) {
				CheckLongPlay();
			}
			CheckArm();
			
			// Plays one taunt per measure while play is bad. tickOfMeasure holds the previous
			// position in the measure, and a smaller current value means a new measure began. For
			// example, with 1920 ticks per measure, 1900 followed by 20 triggers a voice.
			if (isBadPlay && timeEnd == 0) {
				uint thisOfMeasure = tickPlayed % ticksPerMeasure;
				if (thisOfMeasure < tickOfMeasure) {
					voiceController.PlayBadVoice();
				}
				tickOfMeasure = thisOfMeasure;
			} else {
				tickOfMeasure = 0;
			}
		}
		
		// timeEnd is a countdown that starts once every event has passed; inside FixedUpdate,
		// Time.deltaTime is the fixed step length.
		if (timeEnd > 0) {
			timeEnd -= Time.deltaTime;
			
			if (timeEnd <= 0) {
				music.FadeOut();
				end = true;
				enabled = false;
			}
		}
		
		if (guageController != null && !LevelController.demo) {
			// Passes the fraction of the song still left, 1 at the start and falling toward 0.
			guageController.UpdateTime((timeTotal - timePlayed) / timeTotal);
		}
		
		guiController.UpdateRhymeUI(timePlayed);
	}

	/// <summary>
	/// Points all four cursors at the first event whose tick is at or after the target; if the
	/// target is past the last event, the cursors keep their values.
	/// </summary>
	void MoveTo(float time)
	{
		uint tickTarget = (uint)(time * ticksPerSecond);
		for (uint i = 0; i < eventTable.count; i++) {
			NoteEvent evt = eventTable.events[i];
			if (tickTarget <= evt.tick) {
				indexMakeNote = i;
				indexRemind = i;
				indexArm = i;
				indexDemo = i;
				return;
			}
		}
	}

	public byte tempo
	{
		get
		{
			return eventTable.tempo;
		}
	}
	
	public float time
	{
		get
		{
			return timePlayed;
		}
	}
	
	public void Reset()
	{
		Debug.Log("<EventParser.Reset>");
		
		// Reloads the parsed chart and clears all armed notes, so a new song starts with empty
		// queues before the tick values below are recomputed.
		eventTable = GetComponent<MidiParser>().eventTable;
	
		armedKeyPool.Reset();
		armedKeyPool.SetPatch(synth.patch);

		indexMakeNote = 0;
		indexRemind = 0;
		indexArm = 0;
		indexDemo = 0;
		
		// Example: tempo 120 and 480 ticks per beat give 960 ticks per second and, with 4 beats
		// per measure, 1920 ticks per measure.
		ticksPerSecond = (uint)(tempo * eventTable.ticksPerBeat / 60.0f);
		ticksPerMeasure = eventTable.ticksPerBeat * eventTable.beatsPerMeasure;
		
		tickOfMeasure = 0;
		
		// With 480 ticks per beat, long notes need 960 ticks (beatLong 2) and reminders lead by
		// 480 ticks. The perfect, good and ok windows are 80, 160 and 240 ticks either side of the
		// note.
		tickLong = (uint)((float)eventTable.ticksPerBeat * beatLong);
		tickMakeNote = (uint)(guiController.GetNoteTime() * ticksPerSecond);
		tickRemind = eventTable.ticksPerBeat / beatRemind;
		tickPerfect = eventTable.ticksPerBeat / beatPerfect;
		tickGood = eventTable.ticksPerBeat / beatGood;
		tickOk = eventTable.ticksPerBeat / beatOk;
		
		// Half a beat in seconds, e.g. 0.25 at 120 bpm.
		guiController.SetTimeHalfBeat(30f / (float)tempo);
		
		timePlayed = 0;
		timeEnd = 0;
		timeTotal = eventTable.totalTime;
		
		resume = false;
		end = false;
		isBadPlay = false;
	}
	
	/// <summary>
	/// Only flags the next OnEnable to continue from the pause point; Reset clears the flag.
	/// </summary>
	public void Resume()
	{
		Debug.Log("<EventParser.Resume>");
		
		resume = true;
	}
	
	void CheckMakeNote()
	{
		// Notes spawn tickMakeNote ahead of their time so they can travel across the screen; each
		// event spawns once, since the cursor only moves forward.
		uint tickMakeTime = tickPlayed + tickMakeNote;
		while (indexMakeNote < eventTable.count) {
			NoteEvent evt = eventTable.events[indexMakeNote];
			if (tickMakeTime >= evt.tick) {
				{
					// Event codes carry the type in bits 12-15 and the key in the low byte. A
					// bend-on spawns on lane 13; other events that are not note-ons spawn nothing.
					uint eventType = evt.code & EventConstant.NOTE_MASK;
					byte key = (byte)(evt.code & EventConstant.VALUE_MASK);
					bool isLong = false;
					
					if (evt.duration >= tickLong) {
						isLong = true;
					}
					
					switch (eventType) {
					// bent is unavailable OR normal note
					case EventConstant.NOTE_ON:
						guiController.MakeNote(key, isLong);
						break;
					default:
						// bent is available
						if (evt.code == EventConstant.BEND_ON) {
							guiController.MakeNote(13, isLong);
						}
						break;
					}
					
					indexMakeNote++;
				}
			} else {
				break;
			}
		}
	}
	
	void CheckRemind()
	{
		// Reminders appear one beat ahead. Once this cursor passes the last event, the end
		// countdown starts with playEndDelayTime.
		uint tickRemindTime = tickPlayed + tickRemind;
		
		while (indexRemind < eventTable.count) {
			NoteEvent evt = eventTable.events[indexRemind];
			if (tickRemindTime >= evt.tick) {
				{
					uint eventType = evt.code & EventConstant.NOTE_MASK;
					byte key = (byte)(evt.code & EventConstant.VALUE_MASK);
					// bent is unavailable OR normal note
					switch (eventType) {
					case EventConstant.NOTE_ON:
						guiController.ShowReminder(key);
						break;
					default:
						// bent is available
						if (evt.code == EventConstant.BEND_ON) {
							guiController.ShowReminder(13);
						}
						break;
					}
				}
				
				indexRemind ++;
			} else {
				break;
			}
		}
		
		if (indexRemind >= eventTable.count && timeEnd == 0) {
			timeEnd = playEndDelayTime;
		}
	}
	
	void CheckArm()
	{
		// Arms each note as soon as it enters the ok window, tickOk before its time, so an early
		// press can still be judged against it.
		uint tickOkTime = tickPlayed + tickOk;
		while (indexArm < eventTable.count) {
			NoteEvent evt = eventTable.events[indexArm];
			if (tickOkTime >= evt.tick) {
				{
					uint eventType = evt.code & EventConstant.NOTE_MASK;
					// bent is unavailable OR normal note
					byte tmpPatch = (byte)((evt.code & EventConstant.PATCH_MASK) >> EventConstant.PATCH_SHIFT);
					byte tmpkey = (byte)(evt.code & EventConstant.VALUE_MASK);
					switch (eventType)
					{
						case EventConstant.NOTE_ON:
						{				
							ArmedKey armedKey;
							
							// Counts every playable note toward the score total during real play.
							if (playController != null && LevelController.demo == false) {
								scoreController.AddNote();
							}
							
							// Queues the note on its key; a nonzero tickEnd marks a long note that
							// ends duration ticks after its start.
							armedKey = armedKeyPool.NewArmedKey(tmpkey);
							armedKey.tickStart = evt.tick;
							if (evt.duration >= tickLong) {
								armedKey.tickEnd = (uint)(armedKey.tickStart + evt.duration);
								if (LevelController.isHardMode) {
									guiController.ShowLongEffect(tmpkey);
								}
							} else {
								armedKey.tickEnd = 0;
							}
							// Patch from bits 8-11, later read back through GetKeyPatch.
							armedKey.patch = tmpPatch;
							break;
						}
						default:
						{
							switch (evt.code)
							{
								// bent is available
								case EventConstant.BEND_ON:
								{
									ArmedKey armedKey;
									
									if (playController != null && LevelController.demo == false) {
										scoreController.AddNote();
									}
									
									armedKey = armedKeyPool.NewArmedKey(13);
									armedKey.tickStart = evt.tick;
									if (evt.duration >= tickLong) {
										armedKey.tickEnd = (uint)(armedKey.tickStart + evt.duration);
										if (LevelController.isHardMode) {
											guiController.ShowLongEffect(13);
										}
									} else {
										armedKey.tickEnd = 0;
									}
									break;
								}
								// volume 
								case EventConstant.VOLUME:
								{
									synth.volume = (float)(tmpkey) / (float)MidiConstant.MAX_VOL;
									break;
								}
							}
							break;
						}
					}
					indexArm ++;
				}
			} else {
				break;
			}
		}
	}
	
	void CheckMiss()
	{
		// A note is missed once it is more than tickOk old; the subtraction is clamped at zero so
		// the uint does not wrap near the start.
		uint tickMissTime = tickPlayed > tickOk ? tickPlayed - tickOk : 0;
		for (byte key = 0; key <= Synth.keyPoolSize; key ++) {
			ArmedKey armedKey = armedKeyPool.GetArmedKey(key);
			// Only the oldest queued note per key is checked, so at most one per key is retired
			// each step. In hard mode a hit long note has tickStart cleared, so it is skipped here
			// and finished by CheckLongPlay.
			if (armedKey.tickStart != 0 && tickMissTime >= armedKey.tickStart) {
				if (armedKey.tickEnd == 0)	// miss
				{
					guiController.ShowMiss(key);
					scoreController.AddMiss();
				}
				else
				{				
					// explosion!!
					voiceController.PlayExplosion();
					guiController.HideLongEffect(key);
					guiController.ShowLongMiss(key);
					scoreController.AddLongMiss();
				}

				guiController.HideReminder(key);
				armedKeyPool.DeleteArmedKey(key);
			}
		}
	}
	
	void CheckLongPlay()
	{
		for (byte key = 0; key <= Synth.keyPoolSize; key ++) {
			ArmedKey armedKey = armedKeyPool.GetArmedKey(key);
			// Finishes a long note when its end tick arrives. It scores only if the key is still
			// held, and it is removed from the queue either way.
			if ((armedKey.tickEnd != 0) && (tickPlayed >= armedKey.tickEnd)) { // long pressed			
				if (playController.KeyIsPressed(key)) {	// still pressed
					guiController.ShowLong(key);
					scoreController.AddLong();
				}				
				
				guiController.HideLongEffect(key);
				armedKeyPool.DeleteArmedKey(key);
			}
		}	
	}
		
	void CheckDemo()
	{
		// Plays events exactly at their tick through the synth and key visuals. Deleting the armed
		// note on note-on takes the place of the player's hit and keeps each key's ring of eight
		// slots from filling.
		while (indexDemo < eventTable.count) {
			NoteEvent evt = eventTable.events[indexDemo];
			if (tickPlayed >= evt.tick) {
				uint type = evt.code & EventConstant.NOTE_MASK;
				byte tmpPatch = (byte)((evt.code & EventConstant.PATCH_MASK) >> EventConstant.PATCH_SHIFT);
				byte tmpKey = (byte)(evt.code & EventConstant.VALUE_MASK);
				switch (type)
				{
					case EventConstant.NOTE_ON:
					{
						synth.patch = tmpPatch;	
						synth.NoteOn(tmpKey);
						
						guiController.ShowNoteOn(tmpKey);
						
						if (playController != null) {
							guiController.ShowHit(tmpKey);
						}
						
						armedKeyPool.DeleteArmedKey(tmpKey);
						break;
					}
					
					// A note-off code has type 0, so its low byte is still the key.
					case EventConstant.NOTE_OFF:
					{
						synth.NoteOff(tmpKey);
					
						guiController.ShowNoteOff(tmpKey);
						
						if (evt.duration >= tickLong) {
							guiController.HideLongEffect(tmpKey);
						}
						break;
					}		
					
					default:
					{
						switch (evt.code)
						{
							case EventConstant.BEND_ON:
							{
								synth.bend = true;
						
								guiController.ShowBendOn();
								
								if (playController != null) {
									guiController.ShowHit(Synth.keyPoolSize); // bend
								}
								
								// Bends use lane 13 (Synth.keyPoolSize), the same lane CheckArm
								// queues them on.
								armedKeyPool.DeleteArmedKey(Synth.keyPoolSize);
								break;
							}
							
							case EventConstant.BEND_OFF:
							{
								synth.bend = false;
								
								guiController.ShowBendOff();
								
								if (evt.duration >= tickLong) {
									guiController.HideLongEffect(Synth.keyPoolSize);	// bend
								}							
								break;
							}
							
							case EventConstant.VOLUME:
							{
								synth.volume = (float)(tmpKey) / (float)MidiConstant.MAX_VOL;
								break;
							}					
							}
						break;
					}
				}

				indexDemo ++;
			} else {
				break;
			}
		}
		
		// Demo play ends with the longer demoEndDelayTime countdown.
		if (indexDemo >= eventTable.count && timeEnd == 0) {
			timeEnd = demoEndDelayTime;
		}
	}

	/// <summary>
	/// Start tick of the oldest queued note on the key, or 0 when none is armed.
	/// </summary>
	public uint GetKeyTick(byte key)
	{
		ArmedKey armedKey = armedKeyPool.GetArmedKey(key);
		return armedKey.tickStart;
	}
	
	public KeyResult CheckKeyResult(byte key)
	{
		ArmedKey armedKey = armedKeyPool.GetArmedKey(key);
		
		// Reads the clock at call time rather than the last fixed step's tickPlayed, so the
		// judgment reflects the moment of the press. Example at 480 ticks per beat: a press at
		// tick 1010 on a note at 960 is 50 off, so Perfect; 200 off is Ok; more than 240 off is
		// Miss.
		int tickClicked = (int)((Time.realtimeSinceStartup - timeStart) * ticksPerSecond);
		int tickDetaTime = System.Math.Abs(tickClicked - (int)armedKey.tickStart);
		KeyResult result;

		if (armedKey.tickStart == 0) {
			result = KeyResult.Miss;
		} else if (tickDetaTime <= tickPerfect) {
			result = KeyResult.Perfect;
		} else if (tickDetaTime <= tickGood) {
			result = KeyResult.Good;
		} else if (tickDetaTime <= tickOk) {
			result = KeyResult.Ok;
		} else {
			result = KeyResult.Miss;
		}
		
		// A hit consumes the note; a miss leaves it queued, so a stray press does not take it. In
		// hard mode a long note stays queued with tickStart cleared and hasBeenPressed set, to be
		// closed by release or by CheckLongPlay.
		if (armedKey.tickStart != 0 && result != KeyResult.Miss) {
			if (LevelController.isHardMode && armedKey.tickEnd != 0) {
				armedKey.tickStart = 0;
				armedKey.hasBeenPressed = true;
			} else {
				armedKeyPool.DeleteArmedKey(key);
			}
		}

		return result;
	}
	
	public bool CheckLongKeyReleased(byte key)
	{
		ArmedKey armedKey = armedKeyPool.GetArmedKey(key);
		
		// Early release of a held long note drops the note and returns true, so it never reaches
		// CheckLongPlay's scoring.
		if (LevelController.isHardMode && armedKey.tickEnd != 0 && armedKey.hasBeenPressed) {
			armedKeyPool.DeleteArmedKey(key);
			return true;
		} else {
			return false;
		}
	}

	public byte GetKeyPatch(byte key)
	{
		// Patch of the oldest queued note; SetPatch sets it on every slot, and each armed note-on
		// overwrites its own.
		ArmedKey armedKey = armedKeyPool.GetArmedKey(key);
		return armedKey.patch;
	}
	
	public void SetPatch(byte patch)
	{
		armedKeyPool.SetPatch(patch);
	}
	
	public bool isEnded
	{
		get
		{
			return end;
		}
	}
}
