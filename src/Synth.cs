/*
 * Plays notes by pitching sampled clips, sharing 16 AudioSources among 13 keys. NoteOn picks a
 * voice, either the key's own if it is still assigned or a free one, sets clip and pitch from the
 * patch and key, and records it in keyVoices. NoteOff marks that voice for release and unassigns
 * the key. Each frame, Update fades released voices to silence and glides playing voices toward or
 * away from the bend pitch.
 */
using UnityEngine;

public class Synth : MonoBehaviour
{
	public const byte keyPoolSize = 13; // 0..12
	const byte voicePoolSize = 16;
	/// <summary>
	/// A releaseTime above 1 means held; NoteOff sets it to 0 and VoiceRelease ramps it up to 1.
	/// </summary>
	const float notReleased = 2.0f;
	
	class Voice
	{
		public AudioSource source;
		public byte patch;
		public byte key;
		public float orgPitch;
		public float bendPitch;
		public float releaseTime;
	}
	
	public AudioClip[] patchPool = new AudioClip[keyPoolSize];
	public byte patch = 0;
	
	public float volume = 0.7f;
	public bool bend = false;
	public float bendSpeed = 5.0f;
	public float releaseSpeed = 10.0f;
	
	int vIndex;
	float[] pitchTab = new float[keyPoolSize];
	Voice[] voicePool = new Voice[voicePoolSize];
	Voice[] keyVoices = new Voice[keyPoolSize];
	float timeBend;
	bool lastBendStatus;
	
	void Awake()
	{
		vIndex = 0;
		
		timeBend = 1.0f;
		lastBendStatus = bend;		
		
		for (int i = 0; i < voicePoolSize; i++) {
			voicePool[i] = new Voice();
			voicePool[i].source = gameObject.AddComponent<AudioSource>();
			voicePool[i].source.playOnAwake = false;
			voicePool[i].source.loop = false;
			voicePool[i].releaseTime = notReleased;
		}

		// Equal-tempered ratios: entry k is 2^(k/12), so key 0 plays the clip as recorded and key
		// 12 an octave up; entry 2, about 1.122, is the whole-tone bend.
		float semi = Mathf.Pow(2.0f, 1.0f / 12.0f);
		pitchTab[0] = 1.0f;
		for (int i = 0; i < 12; i++) {
			pitchTab[i + 1] = pitchTab[i] * semi;
		}
		
		for (int i = 0; i < keyPoolSize; i ++) {
			keyVoices[i] = null;
		}
	}
	
	void Update()
	{
		VoiceRelease();
		VoiceBend();
	}

	
	void VoiceRelease()
	{
		for (int i = 0; i < voicePoolSize; i++) {
			Voice v = voicePool[i];
			if (v.source.isPlaying) {
				// At releaseSpeed 10 the fade lasts 0.1 s, about six frames at 60 fps; the value
				// is clamped so the equality check below can stop the source.
				if (v.releaseTime < 1.0f) {
					v.releaseTime += Time.deltaTime * releaseSpeed;
					if (v.releaseTime > 1.0f)
						v.releaseTime = 1.0f;
					v.source.volume = Mathf.Lerp(volume, 0.0f, v.releaseTime);
				}
				if (v.releaseTime == 1.0f) {
					v.source.Stop();
				}
			}
		}
	}

	
	void VoiceBend()
	{
		// A change of bend restarts the glide: going up takes 1/bendSpeed, 0.2 s by default, and
		// coming back is ten times faster.
		if (bend != lastBendStatus) {
			timeBend = 0;
			lastBendStatus = bend;
		}
		
		if (timeBend < 1) {
			if (bend) {
				timeBend += Time.deltaTime * bendSpeed;
			} else {
				timeBend += Time.deltaTime * bendSpeed * 10.0f; // fast return to normal pitch
			}
	
			if (timeBend > 1)
				timeBend = 1;
			
			for (int i = 0; i < voicePoolSize; i++) {
				AudioSource src = voicePool[i].source;
				if (src.isPlaying) {
					if (bend) {
						src.pitch = Mathf.Lerp(voicePool[i].orgPitch, voicePool[i].bendPitch, timeBend);
					} else {
						src.pitch = Mathf.Lerp(voicePool[i].bendPitch, voicePool[i].orgPitch, timeBend);
					}
				}
			}
		}
	}
	
	public void NoteOn(byte key)
	{
		if (key >= keyPoolSize) {
			Debug.LogError("<NoteOn> key = " + key);
		}
		
		Voice voice;
		// Retriggering a key reuses its current voice, so one key does not start a second voice.
		if ((keyVoices[key] != null) && (keyVoices[key].key == key)) {
			voice = keyVoices[key];
		} else {
			voice = GetFreeVoice();
		}
					
		voice.patch = patch;
		voice.key = key;
		
		AudioSource src = voice.source;
		// Drum patch: each key selects its own clip at natural pitch. Other patches use one clip
		// per patch, pitched by key.
		if (patch == MidiConstant.PATCH_DRUM) {	// drum
			src.clip = patchPool[key];
			voice.orgPitch = pitchTab[0];
			voice.bendPitch = pitchTab[2];
		} else {
			src.clip = patchPool[patch];
			voice.orgPitch = pitchTab[key];
			voice.bendPitch = voice.orgPitch * pitchTab[2];
		}
		if (bend) {
			src.pitch = voice.bendPitch;
		} else {
			src.pitch = voice.orgPitch;
		}
		src.volume = volume;
		src.Play();
		
		voice.releaseTime = notReleased;
		// Recorded so NoteOff and GetFreeVoice know this voice belongs to the key.
		keyVoices[key] = voice;
	}
	
	public void NoteOff(byte key)
	{
		if (key >= keyPoolSize) {
			Debug.LogError("<NoteOff> key = " + key);
		}
		
		Voice v = keyVoices[key];
		if ((v != null) && (v.key == key)) {
			v.releaseTime = 0.0f;
		}
		// Unassigning lets GetFreeVoice take the voice once its fade has stopped it.
		keyVoices[key] = null;		
	}
	
	public void AllNotesOff()
	{	
		for (byte i = 0; i < keyPoolSize; i++) {
			NoteOff(i);
		}
		
		bend = false;		
	}
	
	/// <summary>
	/// Scans round-robin from the last index for a voice that is silent and not held by its key
	/// slot. After one full lap with none found, it stops and steals the voice it ended on.
	/// </summary>
	Voice GetFreeVoice() // allocate voice
	{
		int count = 0;
		
		while (true) {
			if ((keyVoices[voicePool[vIndex].key] != voicePool[vIndex]) && (!voicePool[vIndex].source.isPlaying)) {
				break;
			} else {
				if (++vIndex == voicePoolSize) {
					vIndex = 0;
				}
				
				if (++count > voicePoolSize) {
					Debug.Log("allocate non-freed voice: " + vIndex);
					voicePool[vIndex].source.Stop();
					break;
				}
			}
		}

		return voicePool[vIndex];
	}
}
