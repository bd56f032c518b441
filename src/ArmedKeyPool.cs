/*
 * Keeps a small queue of notes waiting to be hit for each of the 14 lanes: keys 0..12, plus lane
 * 13 for bends. Each lane is a ring of eight ArmedKey slots. A caller fills a free slot with
 * NewArmedKey, reads the oldest pending note with GetArmedKey and retires it with DeleteArmedKey,
 * so each lane behaves as first-in, first-out. A slot counts as free only when both tickStart and
 * tickEnd are zero.
 */
using UnityEngine;

public class ArmedKey
{
	public uint tickStart;	// 0 = Invalid
	public uint tickEnd;	// 0 = PressEvent
	public byte patch;
	public bool hasBeenPressed;
}

public class ArmedKeyPool
{
	class ArmedKeyLoop
	{
		const byte loopSize = 8;
		
		public ArmedKey[] armedKeys = new ArmedKey[loopSize];
		uint indexArmedKey;
		
		public ArmedKeyLoop()
		{
			for (int i = 0; i < loopSize; i++) {
				armedKeys[i] = new ArmedKey();
			}
		}
		
		public void Reset()
		{
			indexArmedKey = 0;
			for (int i = 0; i < loopSize; i++) {
				armedKeys[i].tickStart = armedKeys[i].tickEnd = 0;
				armedKeys[i].hasBeenPressed = false;
			}
		}
		
		public void SetPatch(byte patch)
		{
			for (int i = 0; i < loopSize; i++) {
				armedKeys[i].patch = patch;
			}
		}
		
		/// <summary>
		/// Searches forward from the read position for the first free slot and returns it without
		/// moving the read position. For example, with slots 0..2 pending and read index 0 it
		/// returns slot 3. If all eight are taken, it logs, pauses the editor and returns the slot
		/// it stopped on, which after a full lap is the read position.
		/// </summary>
		public ArmedKey NewArmedKey()
		{
			uint index = indexArmedKey;
			int count = 0;
			while ((armedKeys[index].tickStart > 0) || (armedKeys[index].tickEnd > 0)) {
				if (++index >= loopSize) {
					index = 0;
				}
				if (++count >= loopSize) {
					Debug.LogError("<NewArmedKey> fail!");
					Debug.Break();
					break;
				}
			}
			
			return armedKeys[index];
		}
		
		public ArmedKey GetArmedKey()
		{
			return armedKeys[indexArmedKey];
		}
		
		/// <summary>
		/// Clears the slot at the read position and advances the read index, wrapping from 7 to 0,
		/// so GetArmedKey then returns the next queued note.
		/// </summary>
		public void DeleteArmedKey()
		{
			armedKeys[indexArmedKey].tickStart = armedKeys[indexArmedKey].tickEnd = 0;
			armedKeys[indexArmedKey].hasBeenPressed = false;
			if (++indexArmedKey >= loopSize) {
				indexArmedKey = 0;
			}
		}
	}
	
	private ArmedKeyLoop[] armedKeyLoops = new ArmedKeyLoop[Synth.keyPoolSize + 1];
	const byte armedKeyLoopSize = 8;
	
	public ArmedKeyPool()
	{
		for (int i = 0; i <= Synth.keyPoolSize; i++) {
			armedKeyLoops[i] = new ArmedKeyLoop();
		}

		Reset();
	}
	
	public void Reset()
	{
		for (byte i = 0; i <= Synth.keyPoolSize; i++) {
			armedKeyLoops[i].Reset();
		}		
	}

	public void SetPatch(byte patch)
	{
		for (byte i = 0; i <= Synth.keyPoolSize; i++) {
			armedKeyLoops[i].SetPatch(patch);
		}		
	}
	
	public ArmedKey NewArmedKey(byte key)
	{
		return armedKeyLoops[key].NewArmedKey();
	}

	public ArmedKey GetArmedKey(byte key)
	{
		return armedKeyLoops[key].GetArmedKey();
	}

	public void DeleteArmedKey(byte key)
	{
		armedKeyLoops[key].DeleteArmedKey();
	}
}
