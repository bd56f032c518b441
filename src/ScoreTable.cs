/*
 * Counters and pass, master and record flags that summarise one play of a level.
 */
using UnityEngine;

public struct ScoreTable {
	public int score;
	public int time;
	public int note;
	public int tap;
	public int combo;
	public int perfect;
	public int good;
	public int ok;
	public int miss;
	public int gradeMiss;
	public bool passed;
	public bool master;
	public bool record;
}
