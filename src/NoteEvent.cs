/*
 * One timed event from a parsed song: its tick, code and duration.
 */
using UnityEngine;

public struct NoteEvent {
	public uint tick;
	public uint code;
	public int duration;
}
