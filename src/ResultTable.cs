/*
 * Animates a result screen. Show resets every on-screen counter, stores the score table and
 * enables the component. Each frame, Update advances one counter toward its value in the table, in
 * this order: score, time, notes, taps, combo, perfect, good, ok and miss. When all have caught
 * up, the component disables itself, which stops its audio and makes isDone true. Reset and Update
 * rely on the labels Awake finds by child object name.
 */
using UnityEngine;

public class ResultTable : MonoBehaviour
{

	private ScoreTable scoreTable;

	private GUIText textScore;
	private GUIText textTime;
	private GUIText textNote;
	private GUIText textTap;
	private GUIText textCombo;
	private GUIText textPerfect;
	private GUIText textGood;
	private GUIText textOk;
	private GUIText textMiss;

	private int score = 0;
	private int note = 0;
	private int tap = 0;
	private int combo = 0;
	private int perfect = 0;
	private int good = 0;
	private int ok = 0;
	private int miss = 0;

	// Use this for initialization
	void Awake ()
	{
		foreach (GUIText text in this.GetComponentsInChildren<GUIText>())
		{
			if (text.gameObject.name == "Score Value")
			{
				textScore = text;
			}
			if (text.gameObject.name == "Time Value")
			{
				textTime = text;
			}
			if (text.gameObject.name == "Note Value")
			{
				textNote = text;
			}
			if (text.gameObject.name == "Tap Value")
			{
				textTap = text;
			}
			if (text.gameObject.name == "Combo Value")
			{
				textCombo = text;
			}
			if (text.gameObject.name == "Perfect Value")
			{
				textPerfect = text;
			}
			if (text.gameObject.name == "Good Value")
			{
				textGood = text;
			}
			if (text.gameObject.name == "Ok Value")
			{
				textOk = text;
			}
			if (text.gameObject.name == "Miss Value")
			{
				textMiss = text;
			}
		}
	}

	void OnEnable ()
	{
		audio.Play ();
	}

	void OnDisable ()
	{
		audio.Stop ();
	}

	// Update is called once per frame
	void Update ()
	{
		// The shown score starts at 0, so a negative target needs this second test to make it
		// count downward.
		if (score < scoreTable.score ||
			(scoreTable.score < 0 &&
			score > scoreTable.score))
		{
			score = Match (score, scoreTable.score);
			textScore.text = score.ToString ("N0");
		}
		else
		if (textTime.text == "0")
		{
			// "0" is the marker Reset writes, so the time is filled in whole in a single frame:
			// 125 seconds shows "2 m 5 s".
			textTime.text = (scoreTable.time / 60) + " m " + (scoreTable.time % 60) + " s";
		}
		else
		if (note < scoreTable.note)
		{
			note = Match (note, scoreTable.note);
			textNote.text = note.ToString ("N0");
		}
		else
		if (tap < scoreTable.tap)
		{
			tap = Match (tap, scoreTable.tap);
			textTap.text = tap.ToString ("N0");
		}
		else
		if (combo < scoreTable.combo)
		{
			combo = Match (combo, scoreTable.combo);
			textCombo.text = combo.ToString ("N0");
		}
		else
		if (perfect < scoreTable.perfect)
		{
			perfect = Match (perfect, scoreTable.perfect);
			textPerfect.text = perfect.ToString ("N0");
		}
		else
		if (good < scoreTable.good)
		{
			good = Match (good, scoreTable.good);
			textGood.text = good.ToString ("N0");
		}
		else
		if (ok < scoreTable.ok)
		{
			ok = Match (ok, scoreTable.ok);
			textOk.text = ok.ToString ("N0");
		}
		else
		if (miss < scoreTable.miss)
		{
			miss = Match (miss, scoreTable.miss);
			textMiss.text = miss.ToString ("N0");
		}
		else
		{
			// Disabling ends the animation, which makes isDone true and lets OnDisable stop the
			// sound.
			this.enabled = false;
		}
	}

	public void Show (ScoreTable table)
	{
		// Reset runs before enabling so the counters climb from zero again.
		Reset ();
		scoreTable = table;
		this.enabled = true;
	}

	public void Reset ()
	{
		score = 0;
		note = 0;
		tap = 0;
		combo = 0;
		perfect = 0;
		good = 0;
		ok = 0;
		miss = 0;

		textTime.text = "0";
		textScore.text = score.ToString ("N0");
		textNote.text = note.ToString ("N0");
		textTap.text = tap.ToString ("N0");
		textCombo.text = tap.ToString ("N0");
		textPerfect.text = perfect.ToString ("N0");
		textGood.text = good.ToString ("N0");
		textOk.text = ok.ToString ("N0");
		textMiss.text = miss.ToString ("N0");
	}

	public bool isDone
	{
		get { return !this.enabled; }
	}

	/// <summary>
	/// Each call moves current one step toward target, using the largest power of ten, up to
	/// 1,000,000, at which their quotients differ. For current 0 and target 1234, calls give 1000,
	/// 1100, 1200, 1210 and so on. For target -250 they give -100, -200, -210 and so on.
	/// </summary>
	int
	Match (int current, int target)
	{
		for (int i = 7; i > 0; --i)
		{
			int pos = 1;
			for (int p = 1; p < i; ++p)
			{
				pos *= 10;
			}

			if (current / pos < target / pos)
			{
				current += pos;
				return current;
			}
			else
			if (target < 0 &&
				(current / pos > target / pos))
			{
				current -= pos;
				return current;
			}
		}

		return current;
	}
}
