/*
 * Holds a parsed chart as a fixed array of up to 2048 note events plus its timing header, and
 * converts tick positions to seconds. EventConstant defines how each event code packs type, patch
 * and value; MidiConstant lists MIDI file ids and status bytes.
 */
using UnityEngine;

public class EventTable
{
	public const uint eventTableSize = 0x800;
	
	public uint count;
	public NoteEvent[] events;
	public uint ticksPerBeat;
	public byte beatsPerMeasure;
	public byte tempo;
	public uint note;
	public uint shortNote;
	public uint longNote;
	
	public EventTable()
	{
		events = new NoteEvent[eventTableSize];
	}
	
	public void Reset()
	{
		count = 0;
		ticksPerBeat = 0;
		tempo = 0;
		note = 0;
		shortNote = 0;
		longNote = 0;
	}
	
	public float playTime
	{
		get
		{
			// Both durations read events[count - 1], so they need at least one event. Example: a
			// last tick of 96000 at 480 ticks per beat is 200 beats, which at tempo 120 gives a
			// totalTime of 100 s; playTime also subtracts the first event's tick.
			return (float)(events[count - 1].tick - events[0].tick) / (float)ticksPerBeat * 60 / tempo;
		}
	}
	
	public float totalTime
	{
		get
		{
			return (float)(events[count - 1].tick) / (float)ticksPerBeat * 60 / tempo;
		}
	}
}

public class EventConstant
{
	/// <summary>
	/// Code layout: bits 12-15 hold the event type, bits 8-11 the patch and bits 0-7 the key or
	/// value. Bend and volume share type 0x2000 and are told apart by the full code.
	/// </summary>
	public const uint NOTE_MASK = 0xF000;
	public const uint PATCH_MASK = 0x0F00;
	public const uint MSG_MASK = 0xFF00;
	public const uint VALUE_MASK = 0x00FF;
	public const byte PATCH_SHIFT = 8;
	
	public const uint NOTE_OFF = 0x00;
	public const uint NOTE_ON = 0x1000;
	
	public const uint BEND_OFF = 0x2000;
	public const uint BEND_ON = 0x207F;
	
	public const uint PAN_CENTER = 0x2140;
	public const uint PAN_LEFT = 0x2100;
	public const uint PAN_RIGHT = 0x217F;
	
	public const uint VOLUME = 0x2200;
}

public class MidiConstant
{
	public const string HEADER_ID = "MThd";
	public const string TRACK_ID = "MTrk";
	
	/// <summary>
	/// Channel messages carry the channel in the low four bits, which MSG_MASK removes.
	/// </summary>
	public const byte MSG_MASK = 0xF0;
	public const byte MSG_NOTEOFF = 0x80;
	public const byte MSG_NOTEON = 0x90;
	public const byte MSG_CTRL = 0xB0;
	public const byte CTRL_VOL = 0x07;
	public const byte MAX_VOL = 0x7F;
	public const byte CTRL_PAN = 0x0A;
	public const byte MSG_PATCH = 0xC0;
	public const byte MSG_PRESS = 0xD0;
	public const byte MSG_BEND = 0xE0;

	public const uint BEND_CENTER = 0x2000;
	public const uint BEND_MAX = 0x3FFF;
	
	public const byte MSG_SYSTEM = 0xF0;
	public const byte EOX = 0xF7;
	
	public const byte MSG_META = 0xFF;	
	public const byte META_END = 0x2F;
	public const byte META_TEMPO = 0x51;
	public const byte META_TIME = 0x58;
	
	public const byte BASE_C = 0x3C;	// Middle C
	public const byte PATCH_DRUM = 15;	// patch 15 plays drum clips per key
}
