/*
 * Checks the Crypto helpers and the MIDI parser. The crypto tests need no engine. The parser test
 * builds a Standard MIDI file from raw bytes, writes it under the Resources folder next to the
 * test binaries, parses it through a MidiParser on a fresh GameObject, and compares the resulting
 * event table with a hand-traced list. That test joins the "engine" collection because it touches
 * the engine's static state.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

public class CryptoTests
{
	[Fact]
	public void EncryptRoundTripsAndGarbageDecryptsToNull()
	{
		string secret = Crypto.Encrypt("123,4567");
		Assert.NotEqual("123,4567", secret);
		Assert.Equal("123,4567", Crypto.Decrypt(secret));
		Assert.Null(Crypto.Decrypt("not a record"));
		// Dropping the first character must fail as a whole, giving null rather than partly
		// decrypted text.
		Assert.Null(Crypto.Decrypt(secret.Substring(1)));
	}

	[Fact]
	public void HashIsStableAndCheckSumCatchesAChangedScore()
	{
		Assert.Equal(Crypto.Hash("Passed3"), Crypto.Hash("Passed3"));
		Assert.NotEqual(Crypto.Hash("Passed3"), Crypto.Hash("Passed4"));
		// Scores that differ by one must give different checksums.
		Assert.NotEqual(Crypto.CheckSum(1000), Crypto.CheckSum(1001));
	}
}

/// <summary>Tests that run the engine in this process share its static state, so they run one at a time.</summary>
[CollectionDefinition("engine", DisableParallelization = true)]
public class EngineCollection { }

[Collection("engine")]
public class MidiParserTests
{
	static byte[] Track(params byte[] events)
	{
		// "MTrk" is followed by a 4-byte big-endian length, and only the low two bytes are filled,
		// so a track must stay under 65536 bytes. For example, 19 event bytes give 0, 0, 0, 19.
		List<byte> t = new List<byte> { (byte)'M', (byte)'T', (byte)'r', (byte)'k', 0, 0, (byte)(events.Length >> 8), (byte)events.Length };
		t.AddRange(events);
		return t.ToArray();
	}

	static EventTable Parse(string name, params byte[][] tracks)
	{
		// The MThd chunk has length 6, format 1 and a track count in one byte (so under 256
		// tracks), then a division of 0x01E0 = 480 ticks per beat, which is checked below.
		List<byte> file = new List<byte> { (byte)'M', (byte)'T', (byte)'h', (byte)'d', 0, 0, 0, 6, 0, 1, 0, (byte)tracks.Length, 0x01, 0xE0 };
		foreach (byte[] t in tracks)
			file.AddRange(t);
		string dir = Path.Combine(AppContext.BaseDirectory, "Resources", "Test");
		Directory.CreateDirectory(dir);
		File.WriteAllBytes(Path.Combine(dir, name + ".bytes"), file.ToArray());
		GameObject go = new GameObject("Parser " + name);
		go.AddComponent<EventParser>();
		MidiParser parser = go.AddComponent<MidiParser>();
		Engine.Send(parser, "Awake");
		// The name is given relative to Resources and without the .bytes extension, matching the
		// file written above.
		Assert.True(parser.ParseFile("Test/" + name));
		return parser.eventTable;
	}

	[Fact]
	public void ParsesTempoSignatureRunningStatusBendsAndMergesTracks()
	{
		// 480 ticks a beat, 120 bpm, 3/4; track 1: C of 2 beats (running status, note off as velocity 0), a bend of
		// a beat, E at 1560; track 2: a system-exclusive message, then D at 1440, merged after the bend's end on the
		// same tick.
		EventTable table = Parse("merge",
			Track(0, 0xFF, 0x51, 3, 0x07, 0xA1, 0x20, 0, 0xFF, 0x58, 4, 3, 2, 24, 8, 0, 0xFF, 0x2F, 0),
			Track(0, 0xC0, 1, 0, 0x90, 60, 100, 0x87, 0x40, 60, 0, 0, 0xE0, 0, 0x7F, 0x83, 0x60, 0xE0, 0, 0x40,
				0x78, 0x90, 64, 90, 0x78, 0x80, 64, 0, 0, 0xFF, 0x2F, 0),
			Track(0, 0xF0, 3, 0x7E, 0x09, 0xF7, 0x8B, 0x20, 0x90, 62, 80, 0x3C, 0x80, 62, 0, 0, 0xFF, 0x2F, 0));
		// The tempo event's 0x07A120 is 500000 microseconds per beat, which is 120 bpm. The time
		// signature bytes 3, 2 mean 3 beats over a quarter note (2 is a power of two).
		Assert.Equal(120, table.tempo);
		Assert.Equal(3, table.beatsPerMeasure);
		Assert.Equal(480u, table.ticksPerBeat);
		// Delta times are variable-length. 0x87 0x40 is 7×128+64 = 960, 0x83 0x60 is 480, 0x78 is
		// 120 and 0x8B 0x20 is 1440. So track 1 gives C on at 0, C off and the bend at 960, the
		// bend's end at 1440, and E from 1560 to 1680. Track 2 gives D from 1440 to 1500.
		uint[] ticks = { 0, 960, 960, 1440, 1440, 1500, 1560, 1680 };
		uint[] codes = { 0x1100, 0x0100, 0x207F, 0x2000, 0x1002, 0x0002, 0x1104, 0x0104 };
		Assert.Equal((uint)ticks.Length, table.count);
		for (int i = 0; i < ticks.Length; i++)
		{
			Assert.Equal(ticks[i], table.events[i].tick);
			Assert.Equal(codes[i], table.events[i].code);
		}
		// Each duration runs from start to end: C is 0 to 960, the bend is 960 to 1440 (480), and
		// E is 1560 to 1680 (120).
		Assert.Equal(960, table.events[0].duration);
		Assert.Equal(480, table.events[2].duration);
		Assert.Equal(120, table.events[6].duration);
		Assert.Equal(3u, table.note);
		Assert.Equal(1u, table.longNote);
		Assert.Equal(1u, table.shortNote);
	}
}
