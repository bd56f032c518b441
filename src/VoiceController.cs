/*
 * Plays spoken encouragement clips with a matching on-screen caption, and plays explosion sounds
 * on a second source so an explosion can overlap a voice. The component is disabled after Start
 * and switched on by ShowText. Update then hides the caption and disables the component again once
 * the voice clip ends.
 */
using UnityEngine;

public class VoiceController : MonoBehaviour
{
	AudioSource voiceSource;
	AudioSource explosionSource;
	GUIText voiceText;
	
	const float textDelayTime = 1.0f;

	readonly string[] badVoiceStrings = new string[]{ "Can you listen ?", "Can you feel it ?", "Move it on !", "Come through !", "Rhythm", "I know you can", "One more time", "Don't lose it !", "Can you hear me ?", "Got to have it" };

	const int badVoiceQty = 10;
	public AudioClip[] badVoice = new AudioClip[badVoiceQty];
	
	const int explosionQty = 2;
	public AudioClip[] explosion = new AudioClip[explosionQty];

	public AudioClip goodVoice;
	public AudioClip perfectVoice;
	
	const float volume = 0.35f;
	
	// Use this for initialization
	void Start ()
	{
		voiceSource = gameObject.AddComponent<AudioSource>();
		voiceSource.loop = false;
		voiceSource.volume = volume;
		
		explosionSource = gameObject.AddComponent<AudioSource>();
		explosionSource.loop = false;
		explosionSource.volume = volume;
		
		voiceText = GameObject.Find("Voice Text").GetComponent<GUIText>();
		voiceText.enabled = false;
		voiceText.text = string.Empty;
		
		enabled = false;
	}
	
	// Update is called once per frame
	void Update ()
	{
		if (!voiceSource.isPlaying) {
			voiceText.enabled = false;
			enabled = false;
		}
	}
	
	void ShowText()
	{
		Vector3 pos = new Vector3(0, 0, 0);
		
		// x falls in 0.02..0.12 of the screen width. Values below 0.07 stay at the left edge,
		// anchored left; the rest move to 0.93..0.98, anchored right.
		pos.x = 0.02f + Random.value * 0.1f;
		if (pos.x < 0.07f) {
			voiceText.anchor = TextAnchor.MiddleLeft;
		} else {
			pos.x += 0.86f;
			voiceText.anchor = TextAnchor.MiddleRight;
		}
		
		pos.y = 0.4f + Random.value * 0.15f;
		
		voiceText.transform.position = pos;

		voiceText.enabled = true;
		enabled = true;
	}

	public void PlayBadVoice()
	{
		// Random.Range with ints excludes the upper bound, giving 0..9; the same index picks both
		// clip and caption, so badVoice and badVoiceStrings must stay in matching order.
		byte index = (byte)Random.Range(0, badVoiceQty);
		
		voiceSource.clip = badVoice[index];
		voiceSource.Play();

		voiceText.text = badVoiceStrings[index];
		ShowText();
	}
	
	public void PlayGoodVoice()
	{
		voiceSource.Stop();
		voiceSource.clip = goodVoice;
		voiceSource.Play();
		
		voiceText.text = "Keep it going";
		ShowText();
	}
	
	public void PlayPerfectVoice()
	{
		voiceSource.Stop();
		voiceSource.clip = perfectVoice;
		voiceSource.Play();
		
		voiceText.text = "Yeah !";
		ShowText();
	}
	
	public void PlayExplosion()
	{
		byte index = (byte)Random.Range(0, explosionQty);
		
		explosionSource.Stop();
		explosionSource.clip = explosion[index];
		explosionSource.Play();
	}
}
