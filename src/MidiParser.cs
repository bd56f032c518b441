/*
 * Reads a Standard MIDI File from a TextAsset into an EventTable of note, volume, pan and
 * pitch-bend events. ParseFile checks the header and parses the tracks in turn. Two tables
 * alternate so that each track is merged in tick order with everything parsed before it.
 * FindDuration then pairs each note-on and bend-on with its off event, setting durations and
 * counting notes, short notes and long notes.
 */
using UnityEngine;

public class MidiParser : MonoBehaviour {
	private const uint eventTableQty = 2;

	public EventTable eventTable;

	private EventParser eventParser;
	private byte[] data;
	private uint tableIndex, dataIndex;
	/// <summary>
	/// The buffers alternate by tableIndex: the track being parsed writes into one while the merged
	/// earlier tracks are read from the other.
	/// </summary>
	private  EventTable[] table = new EventTable[eventTableQty];
	
	void Awake () {
		eventParser = GetComponent <EventParser> ();
		for (int i = 0; i < eventTableQty; i++) {
			table[i] = new EventTable ();
		}
	}

	public bool  ParseFile (string fileName) {
		Debug.Log ("<ParseFile>: " + fileName);
		TextAsset asset = Resources.Load(fileName) as TextAsset;
		data = asset != null ? asset.bytes : null;
		if (data == null) {
			Debug.LogError ("MIDI file read fail !");
			return false;
		}

		for (int i = 0; i < eventTableQty; i++) {
			table[i].Reset ();
		}
		tableIndex = 0;
		dataIndex = 0;

		// The MThd chunk must declare exactly 6 bytes: format, track count and division, each two
		// bytes big-endian.
		if (ParseHeader (MidiConstant.HEADER_ID) != 6) {
			Debug.LogError ("Header ID mis-matched !");
			return false;
		}
		dataIndex += 2;			// format (2B) = don't care
		uint trackNum = ((uint)data[dataIndex++] << 8 | data[dataIndex++]);		// maximum of 65535 tracks
		uint ticksPerBeat = (((uint)data[dataIndex++] << 8 | data[dataIndex++]));	// 15 bit (2B) = ticks/quarter

		for (int j = 0; j < trackNum; j++) {
			if (!ParseTrack (j)) {
				return false;
			}
		}

		// After one track tableIndex is 1 and the result is in table[0]; after two tracks it is 0
		// and the result is in table[1]. The last written table is therefore always the one
		// opposite tableIndex.
		eventTable = table[(tableIndex + 1) & 1];
		eventTable.ticksPerBeat = ticksPerBeat;

		if (!FindDuration ()) {
			return false;
		}
		return true;
	}
	
	private bool  ParseTrack (int track) {
		uint bytes = ParseHeader (MidiConstant.TRACK_ID);
		if (bytes == 0) {
			Debug.LogError ("Track ID mis-matched !");
			return false;
		}

		// Events of earlier tracks arrive through iTable and are copied in once their tick is not
		// after the current tick, so on equal ticks earlier tracks come first.
		uint trackEnd = dataIndex + bytes;
		EventTable eTable = table[tableIndex];
		tableIndex = (tableIndex + 1) & 1;
		EventTable iTable = table[tableIndex];
		uint i = 0;
		eTable.count = 0;
		uint lastCount = eTable.count;
		uint tick = 0;
		byte channelMessage = 0;
		byte patch = 0;
		bool pitchBent = false;

		while (dataIndex < trackEnd) {
			tick += ParseValue();

			while (i < iTable.count && iTable.events[i].tick <= tick) {
				eTable.events[eTable.count++] = iTable.events[i++];
			}
			lastCount = eTable.count;

			byte code = data[dataIndex];
			// A byte with the top bit set is a status byte. Otherwise the previous status is
			// reused (running status) and this byte is already data.
			if ((code & 0x80) != 0) {
				channelMessage = (byte)(code & MidiConstant.MSG_MASK);
				++dataIndex;
			}

			// Parse channel messages
			NoteEvent e;
			e.tick = 0;
			e.code = 0;
			e.duration = 0;
			byte key;
			switch (channelMessage) {
			case MidiConstant.MSG_NOTEOFF:		// note off
			case MidiConstant.MSG_NOTEON:		// note on
				key = (byte)(data[dataIndex++] - MidiConstant.BASE_C);
				if (key >= 13) {
					Debug.LogError ("Key is out of range: " + key);
					key %= 12;
				}

				e.tick = tick;
				// A note-on with velocity 0 counts as a note-off, as in MIDI.
				if (data[dataIndex++] == 0 || channelMessage == MidiConstant.MSG_NOTEOFF) {
					e.code = EventConstant.NOTE_OFF;
				} else {
					e.code = EventConstant.NOTE_ON;
				}
				// The code packs the event type, the current patch shifted by PATCH_SHIFT, and the
				// key relative to BASE_C.
				e.code |= (uint)patch << EventConstant.PATCH_SHIFT;
				e.code |= key;
				eTable.events[eTable.count++] = e;
				break;

			case MidiConstant.MSG_CTRL:		// controller
				switch (data[dataIndex++]) {
				case MidiConstant.CTRL_VOL:		// volume
					e.tick = tick;
					e.code = EventConstant.VOLUME;
					e.code |= data[dataIndex++];
					eTable.events[eTable.count++] = e;
					break;
				case MidiConstant.CTRL_PAN:		// pan
					e.tick = tick;
					code = data[dataIndex++];
					if (code == 0x40) {
						e.code = EventConstant.PAN_CENTER;
					} else if (code < 0x40) {
						e.code = EventConstant.PAN_LEFT;
					} else {
						e.code = EventConstant.PAN_RIGHT;
					}
					eTable.events[eTable.count++] = e;
					break;
				default:
					++dataIndex;
					break;
				}
				break;

			case MidiConstant.MSG_PATCH:		// patch
				patch = data[dataIndex++];
				if (patch >= 13 && patch != MidiConstant.PATCH_DRUM) {
					Debug.LogError ("Patch is out of range: " + patch);
					patch = 0;
				}
				break;

			case MidiConstant.MSG_PRESS:		// pressure
				++dataIndex;
				break;

			case MidiConstant.MSG_BEND:		// pitch
				// The 14-bit bend value comes LSB first, 7 bits per byte. Bytes 0x00, 0x50 give
				// 10240, which starts a bend; a later value of 10239 or less ends it.
				uint pitch = (((uint)data[dataIndex++] | ((uint)data[dataIndex++] << 7)) & 0x3fff);
				if (pitchBent) {
					if (pitch <= 10239) {
						e.tick = tick;
						e.code = EventConstant.BEND_OFF;
						eTable.events[eTable.count++] = e;
						pitchBent = false;
					}
				} else {
					if (pitch > 10239) {
						e.tick = tick;
						e.code = EventConstant.BEND_ON;
						eTable.events[eTable.count++] = e;
						pitchBent = true;
					}
				}
				break;

			default:
				switch (code) {
				case MidiConstant.MSG_SYSTEM:		// system exclusive message
					// The search stops on the 0xf7 byte itself, which is skipped so the next
					// delta-time read begins after it.
					while (data[dataIndex] != MidiConstant.EOX) {
						++dataIndex;
					}
					++dataIndex;
					break;
				case MidiConstant.MSG_META:		// meta events
					code = data[dataIndex++];
					bytes = ParseValue();
					switch (code) {
					case MidiConstant.META_END:		// end of track
						break;
					case MidiConstant.META_TEMPO:		// tempo
						// Tempo is in microseconds per quarter note, so 500000 gives 60000000 /
						// 500000 = 120 beats per minute.
						uint t = (((uint)data[dataIndex++] << 16) | ((uint)data[dataIndex++] << 8) | ((uint)data[dataIndex++]));
						eTable.tempo = (byte)(60000000 / t);
						Debug.Log ("Tempo = "+eTable.tempo);
						break;
					case MidiConstant.META_TIME:		// time signature
						eTable.beatsPerMeasure = data[dataIndex];
						dataIndex += bytes;
						break;
					default:
						dataIndex += bytes;
						break;
					}
					break;
				default:
					dataIndex += 2;		// 0xfb (1B), 0xfe (1B) = don't care
					break;
				}
				break;
			}

			if (eTable.count != lastCount) {
				lastCount = eTable.count; 
				// The track is rejected once it fills the table.
				if (lastCount >= EventTable.eventTableSize) {
					Debug.LogError ("Out of table size ! " + lastCount);
					return false;
				}
			}
		}

		// Events left over from earlier tracks are appended, and a non-zero tempo or time
		// signature from earlier tracks takes precedence.
		while (i < iTable.count) {
			eTable.events[eTable.count++] = iTable.events[i++];
		}

		if (iTable.tempo > 0) {
			eTable.tempo = iTable.tempo;
		}
		if (iTable.beatsPerMeasure > 0) {
			eTable.beatsPerMeasure = iTable.beatsPerMeasure;
		}
		return true;
	}

	/// <summary>
	/// Returns the big-endian 4-byte chunk length after a matching ID, or 0 on a mismatch.
	/// </summary>
	private uint  ParseHeader (string headerID) {
		uint bytes = (uint)headerID.Length;
		for (int i = 0; i < bytes; i++) {
			if (data[dataIndex++] != headerID[i]) {
				return 0;
			}
		}

		bytes = 0;
		for (int i = 0; i < 4; i++) {
			bytes <<= 8;
			bytes |= (uint)data[dataIndex++];
		}
		return bytes;
	}

	/// <summary>
	/// Reads a variable-length quantity: 7 bits per byte, with the high bit set on every byte but
	/// the last. 0x81 0x00 gives 128.
	/// </summary>
	private uint  ParseValue () {
		uint result = 0;
		byte value;

		do {
			value = data[dataIndex++];
			result <<= 7;
			result |= (uint)value & 0x7f;
		} while ((value & 0x80) != 0);

		return result;
	}

	private bool  FindDuration () {
		uint i = 0, j, code, target;
		// A note or bend lasting at least beatLong beats counts as long; with 480 ticks per beat
		// and beatLong 1 that is 480 ticks.
		uint longNoteTick = (uint)(eventTable.ticksPerBeat * eventParser.beatLong);	// In Ticks
		uint lastOnTick = 0;

		for (; i < eventTable.count; i++) {
			code = eventTable.events[i].code;
			if ((code & EventConstant.NOTE_MASK) == EventConstant.NOTE_ON) {
				// Finds the first later event whose code equals the low 12 bits of the note-on
				// code and takes it as the off event.
				for (j = i, target = code & 0xfff; j < eventTable.count && eventTable.events[++j].code != target; ) ;
				if (j >= eventTable.count) {
					Debug.LogError ("Can't find duration, event: "+i+", code = "+code.ToString ("X"));
					return false;
				}

				int duration = (int)(eventTable.events[j].tick - eventTable.events[i].tick);
				eventTable.events[i].duration = eventTable.events[j].duration = duration;
				eventTable.note++;
                // A note counts as short when it starts 1 to ticksPerBeat/2 - 1 ticks after the
                // previous note-on; with 480 ticks per beat that is 1 to 239.
                if (eventTable.events[i].tick - lastOnTick > 0 && eventTable.events[i].tick - lastOnTick < eventTable.ticksPerBeat/2) { 
                      eventTable.shortNote++;
                }
				if (duration >= longNoteTick) {
					++eventTable.longNote;
				}

				lastOnTick = eventTable.events[i].tick;
			} else if (code == EventConstant.BEND_ON) {
				for (j = i, target = EventConstant.BEND_OFF; j < eventTable.count && eventTable.events[++j].code != target; ) ;
				if (j >= eventTable.count) {
					Debug.LogError ("Can't find duration, event: "+i+", code = "+code.ToString ("X"));
					return false;
				}

				int duration = (int)(eventTable.events[j].tick - eventTable.events[i].tick);
				eventTable.events[i].duration = eventTable.events[j].duration = duration;
				if (duration >= longNoteTick) {
					++eventTable.longNote;
				}
			}
		}
		return true;
	}
}
