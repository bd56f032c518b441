/*
 * Tracks scoring for one level and shows it on the score board. The judgement calls (AddPerfect,
 * AddGood, AddOk, AddLong, AddMiss, AddLongMiss) and the prize calls update the shared scoreTable,
 * the combo count, the score multiplier and the grade gauge. Update moves the displayed score
 * toward scoreTable.score in steps and runs the fade-in and fade-out of the board text. Init must
 * run first because it allocates and loads the per-level record arrays. LevelReset must run before
 * each level, and CheckRecord runs at the end to apply grade multipliers, store records and send
 * analytics.
 */
using UnityEngine;

public class ScoreController : MonoBehaviour
{
	/// <summary>
	/// The fade parameter grows by fadeSpeed per second and a fade ends at 1.0, so a full fade
	/// takes 1/5 = 0.2 seconds.
	/// </summary>
	const float fadeSpeed = 5.0f;
	
	const byte passedBaseTempo = 80;
	const float scoreMasterMultiply = 1.5f;
	const float scorePassedMultiply = 1.2f;
	
	/// <summary>
	/// Combo bonus per ten-combo step; CheckComboPrize pays scoreCombo times (combo / 10), so
	/// reaching combo 30 pays 3,000.
	/// </summary>
	const int scoreCombo = 1000;
	const int scoreLong = 1000;
	const int scorePerfect = 400;
	const int scoreGood = 200;
	const int scoreOk = 100;
	const int scoreMiss = -100;
	const int scoreLongMiss = -200;
	const int scoreChange = 100;
	/// <summary>
	/// Highest score multiplier; combo counts 1 to 4 use the count itself as the multiplier, and 5
	/// or more use 5.
	/// </summary>
	const int scoreRateMax = 5;
	/// <summary>
	/// Every time the table score passes another multiple of this value, AddScore flashes the scene
	/// and shows a highlight.
	/// </summary>
	const int scoreForEffect = 200000;
	const int comboCountForPrize = 10;
	const int noteCountForPrize = 100;
	/// <summary>
	/// Number of consecutive misses at which the bad-play notice is shown once.
	/// </summary>
	const int missCountForBadPlay = 8;
	
	public Transform effect;
	
	GuiController	 guiController;
	PlayController 	playController;
	GameController 	gameController;
	EventParser		eventParser;
	BackgroundController backgroundController;
	LightController	lightController;
	GuageController	guageController;
	
	ScoreTable		scoreTable;
	
	GUIText[]		texts;
	GUIText			highScoreText;
	GUIText			scoreText;
	GUIText			comboText;
	TextMesh		highlightText;
	Color			colorFull;
	Color			colorClear;
	
	/// <summary>
	/// These three arrays are indexed by level from 0 to LevelController.maxLevel, and Init loads
	/// them from stored preferences.
	/// </summary>
	public int[]	levelHighScores;
	public bool[]	levelPassed;
	public bool[]	levelMaster;
	
	/// <summary>
	/// Stored high score of the current level, set in LevelReset; the score text turns yellow once
	/// the displayed score exceeds it.
	/// </summary>
	int				highScore;
	/// <summary>
	/// Displayed score; it lags behind scoreTable.score and Update moves it one step per frame.
	/// </summary>
	int				score;
	int				scoreRate;
	int				comboCount;
	int				missCount;
	
	/// <summary>
	/// Next score at which AddScore triggers the flash effect; it starts at scoreForEffect and
	/// grows by it each time.
	/// </summary>
	int				scoreEffect;
	/// <summary>
	/// Combo count at which the last combo bonus was paid, so a combo that falls back to the same
	/// multiple of ten is not paid twice.
	/// </summary>
	int				comboPrize;
	
	float			playModeRatio;
	float			difficultyModeRatio;
	float			passThreshold;
	float			masterThreshold;
	
	float 			time;
	UIState 		state;
	
	void Awake()
	{
		// All child texts start fully transparent and stay hidden until FadeIn runs.
		texts=GetComponentsInChildren<GUIText>();
		
		highScoreText=GameObject.Find("Score Board(Clone)/HighScore Value").guiText;
		scoreText=GameObject.Find("Score Board(Clone)/Score Value").guiText;
		comboText=GameObject.Find("Score Board(Clone)/Factor Text").guiText;
		
		// Both colors share the score text's RGB, and colorClear differs only by alpha 0, so fades
		// change only transparency.
		colorFull=colorClear=scoreText.color;
		colorClear.a=0.0f;
		
		foreach(GUIText text in texts)
		{
			text.fontSize=(int)(text.fontSize*Device.fontSizeRatio);
			text.color=colorClear;
		}
		
		state=UIState.Stop;
	}
	
	public void Init()
	{
		guiController=GameObject.Find("GUI").GetComponent<GuiController>();
		playController=GameObject.Find("Game Controller").GetComponent<PlayController>();
		if(GameObject.Find("Game Controller")!=null)
			gameController=GameObject.Find("Game Controller").GetComponent<GameController>();
		eventParser=GameObject.Find("Game Controller").GetComponent<EventParser>();
		backgroundController=GameObject.Find("Background").GetComponent<BackgroundController>();
		lightController=GameObject.Find("Light").GetComponent<LightController>();
		guageController=GameObject.Find("GUI").GetComponent<GuageController>();
		highlightText=GameObject.Find("Effect/Highlight Text").GetComponent<TextMesh>();
		
		// Sized maxLevel+1 so that index maxLevel is valid.
		levelHighScores=new int[LevelController.maxLevel+1];
		levelPassed=new bool[LevelController.maxLevel+1];
		levelMaster=new bool[LevelController.maxLevel+1];
		
		RecordController.GetRecordsFromPerfs(levelHighScores,levelPassed,levelMaster);
	}
	
	void Update()
	{
		int diff;
		
		// Each frame the step size depends on the gap (800, then 400, then 200, then the
		// remainder), and no step overshoots. For example, a gap of 1,000 closes with 800 and then
		// 200, and a gap of 350 closes with 200 and then 150.
		if(score<scoreTable.score)
		{
			diff=scoreTable.score-score;
			if(diff>=8*scoreChange)
				score+=8*scoreChange;
			else if(diff>=scorePerfect)
				score+=scorePerfect;
			else if(diff>=scoreGood)
				score+=scoreGood;
			else
				score+=diff;
		}
		else if(score>scoreTable.score)
		{
			diff=score-scoreTable.score;
			if(diff>=8*scoreChange)
				score-=8*scoreChange;
			else if(diff>=scorePerfect)
				score-=scorePerfect;
			else if(diff>=scoreGood)
				score-=scoreGood;
			else
				score-=diff;
		}
		
		scoreText.text=score.ToString("N0");
		// During a fade, the switch below overwrites this color on the same frame.
		if(score>highScore)
			scoreText.color=Color.yellow;
		else
			scoreText.color=colorFull;
		
		// Fade-in and fade-out effects
		switch(state)
		{
		case UIState.FadeIn:
			// Lerp alpha(color)
			time+=fadeSpeed*Time.deltaTime;
			// Color.Lerp clamps its parameter to 0..1, so overshooting time still yields a valid
			// color; the score text's color is then copied to every text.
			scoreText.color=Color.Lerp(colorClear,colorFull,time);
			foreach(GUIText text in texts)
				text.color=scoreText.color;
			
			if(time>=1.0f)
			{
				foreach(GUIText text in texts)
					text.color=colorFull;
				state=UIState.Stop;
			}
			break;
			
		case UIState.FadeOut:
			// Lerp alpha(color)
			time+=fadeSpeed*Time.deltaTime;
			scoreText.color=Color.Lerp(colorFull,colorClear,time);
			foreach(GUIText text in texts)
				text.color=scoreText.color;
			
			if(time>=1.0f)
			{
				foreach(GUIText text in texts)
					text.color=colorClear;
				state=UIState.Stop;
				// Disabling the component stops Update until FadeIn enables it again.
				enabled=false;
			}
			break;
		}
	}
	
	void AddScore(int score)
	{
		scoreTable.score+=score;
		
		// This is an if and not a loop, so one call crosses at most one threshold. For example,
		// going from 199,900 to 200,300 flashes, shows "200,000 NOW" and moves the next threshold
		// to 400,000.
		if(scoreTable.score>=scoreEffect)
		{
			backgroundController.Flash();
			lightController.Flash();
			
			Instantiate(effect,effect.position,Quaternion.identity);
			highlightText.gameObject.GetComponent<TagController>().Highlight(scoreEffect.ToString("N0")+" NOW");
			
			scoreEffect+=scoreForEffect;
		}
		
		RecordController.CheckScore(scoreTable.score);
	}
	
	void CheckComboPrize()
	{
		// The condition on comboPrize keeps a combo of 0 from paying, because comboPrize is never
		// below 0. The bonus goes straight into the table, so it skips the flash-threshold check
		// and CheckScore in AddScore; combo 20 adds 2,000.
		if(comboCount%comboCountForPrize==0 && comboCount>comboPrize)
		{
			backgroundController.Flash();
			lightController.Flash();
			
			int diff=scoreCombo*(comboCount/comboCountForPrize);
			
			scoreTable.score+=diff;
			highlightText.gameObject.GetComponent<TagController>().Highlight("+"+diff.ToString("N0"));
			
			comboPrize=comboCount;
		}
		
		RecordController.CheckCombo(comboCount);
	}
	
	void UpdateCombo()
	{
		// For example, combo 0 gives multiplier 1, combo 3 gives 3 and combo 7 gives 5.
		if(comboCount<1)
			scoreRate=1;
		else if(comboCount<scoreRateMax)
			scoreRate=comboCount;
		else
			scoreRate=scoreRateMax;
		
		// scoreTable.combo keeps the longest combo of the play.
		if(comboCount>scoreTable.combo)
			scoreTable.combo=comboCount;
		
		if(comboCount>0)
			comboText.text="COMBO X "+comboCount;
		else
			comboText.text=string.Empty;
		
		if(comboCount>=scoreRateMax)
			comboText.color=Color.yellow;
		else
			comboText.color=colorFull;
	}
	
	void UpdateGrade()
	{
		// Maps the miss rate onto the gauge in three bands: above passThreshold gives 0 to 0.5,
		// between the thresholds gives 0.5 to 0.75, and below masterThreshold gives 0.75 to 1.
		// With pass 0.2, master 0.1 and a miss rate of 0.15, the gauge is 0.5 + 0.25 * 0.05 / 0.1
		// = 0.625.
		float missRate=currentMissRate;
		
		if(missRate>passThreshold)
			guageController.UpdateGrade(0.5f*(1.0f-missRate)/(1.0f-passThreshold));
		else if(missRate>masterThreshold)
			guageController.UpdateGrade(0.5f+0.25f*(passThreshold-missRate)/(passThreshold-masterThreshold));
		else
			guageController.UpdateGrade(0.75f+0.25f*(masterThreshold-missRate)/masterThreshold);
	}
	
	void CheckGoodPlay()
	{
		// missCount counts consecutive misses; a non-miss judgement after any miss clears the
		// count and shows the good-play notice.
		if(LevelController.level>0 && missCount>0)	// Not in tutorial
		{
			missCount=0;
			gameController.ShowGoodPlay();
		}
	}
	
	void CheckBadPlay()
	{
		// The count stops at missCountForBadPlay, so the bad-play notice appears once per streak
		// until a good judgement or ResumeReset clears it.
		if(LevelController.level>0 && missCount<missCountForBadPlay)	// Not in tutorial
		{
			missCount++;
			if(missCount==missCountForBadPlay)
				gameController.ShowBadPlay();
		}
	}
	
	public void LevelReset()
	{
		scoreTable.score=0;
		scoreTable.note=0;
		scoreTable.tap=0;
		scoreTable.combo=0;
		scoreTable.perfect=0;
		scoreTable.good=0;
		scoreTable.ok=0;
		scoreTable.miss=0;
		scoreTable.gradeMiss=0;
		scoreTable.passed=false;
		scoreTable.master=false;
		scoreTable.record=false;
		
		// LevelController.level must already point at the level about to be played.
		highScore=levelHighScores[LevelController.level];
		score=0;
		scoreEffect=scoreForEffect;
		comboCount=0;
		comboPrize=0;
		missCount=0;
		
		scoreText.text=score.ToString("N0");
		highScoreText.text=highScore.ToString("N0");
		
		// With comboCount 0 this sets the multiplier to 1 and clears the combo text.
		UpdateCombo();
		
		RecordController.Reset();
		
		// Calculate thresholds
		EventTable table=eventParser.eventTable;
		
		// If there is no event table, the thresholds keep the values from the previous level.
		if(table!=null)
		{
			playModeRatio=LevelController.easyKeyboard?1.0f:0.6f;
			difficultyModeRatio=LevelController.isHardMode?0.0012f:0.0012f;
			
			// The weighted note count is divided by play time in float and scaled by tempo minus
			// 40. For example, 100 notes, 20 short, 10 long, 120 s, tempo 120 and easyKeyboard
			// give (100+40+40)/120 * 80 * 1.0 * 0.0012 = 0.144.
			passThreshold=(float)(table.note+table.shortNote*2+table.longNote*4)/table.playTime*(table.tempo-40)*playModeRatio*difficultyModeRatio;
			masterThreshold=passThreshold/2.0f;
			
			Debug.Log("note = "+table.note+", shortNote = "+table.shortNote+", longNote = "+table.longNote+", playTime = "+table.playTime);
			Debug.Log("playModeRatio = "+playModeRatio+", difficultyModeRatio = "+difficultyModeRatio+", passThreshold = "+passThreshold);
		}
	}
	
	public void ResumeReset()
	{
		// Clears only the consecutive-miss count; score and combo are kept.
		missCount=0;
	}
	
	public void CheckGradeToMakePrize()
	{
		// Below a passing grade outside the tutorial level 0, a prize is offered.
		if(LevelController.level>0 && currentMissRate>passThreshold)
			guiController.MakePrize(0.0f);
	}
	
	public void FadeIn()
	{
		time=0.0f;
		state=UIState.FadeIn;
		enabled=true;
	}
	
	public void FadeOut()
	{
		time=0.0f;
		// Unlike FadeIn this does not set enabled, so the fade runs only if the component is
		// already enabled.
		state=UIState.FadeOut;
	}
	
	public void AddNote()
	{
		scoreTable.note++;
		
		// Every 100th note, counting from the reset, offers a prize.
		if(scoreTable.note%noteCountForPrize==0)
			guiController.MakePrize(0.0f);
	}
	
	public void AddTap()
	{
		scoreTable.tap++;
	}
	
	/// <summary>
	/// A long note counts as a perfect and pays 1000 times the multiplier, but skips the good-play
	/// check and CheckNote.
	/// </summary>
	public void AddLong()
	{
		scoreTable.perfect++;
		AddScore(scoreLong*scoreRate);
		
		comboCount++;
		CheckComboPrize();
		
		UpdateCombo();
		UpdateGrade();
	}
	
	public void AddPerfect()
	{
		scoreTable.perfect++;
		AddScore(scorePerfect*scoreRate);
		
		comboCount++;
		CheckComboPrize();
		
		UpdateCombo();
		UpdateGrade();
		CheckGoodPlay();
		
		RecordController.CheckNote(scoreTable.perfect+scoreTable.good+scoreTable.ok);
	}
	
	public void AddGood()
	{
		scoreTable.good++;
		AddScore(scoreGood*scoreRate);
		
		UpdateGrade();
		CheckGoodPlay();
		
		RecordController.CheckNote(scoreTable.perfect+scoreTable.good+scoreTable.ok);
	}
	
	public void AddOk()
	{
		scoreTable.ok++;
		AddScore(scoreOk*scoreRate);
		
		// An OK lowers the combo by one instead of breaking it.
		if(comboCount>0)	// Keep comboCount from negative value
			comboCount--;
		
		UpdateCombo();
		UpdateGrade();
		CheckGoodPlay();
		
		RecordController.CheckNote(scoreTable.perfect+scoreTable.good+scoreTable.ok);
	}
	
	public void AddMiss()
	{
		scoreTable.miss++;
		scoreTable.gradeMiss++;
		// Miss penalties ignore the multiplier and can take the table score below zero.
		AddScore(scoreMiss);
		
		// Clearing comboPrize lets the next combo earn its bonuses again from the first ten.
		comboCount=0;
		comboPrize=0;
		
		UpdateCombo();
		UpdateGrade();
		CheckBadPlay();
	}
	
	public void AddLongMiss()
	{
		scoreTable.miss++;
		scoreTable.gradeMiss++;
		AddScore(scoreLongMiss);
		
		comboCount=0;
		comboPrize=0;
		
		UpdateCombo();
		UpdateGrade();
		CheckBadPlay();
	}
	
	public void AddScorePrize(int score)
	{
		AddScore(score);
	}
	
	public void AddComboPrize(int combo)
	{
		// The bonus pays only on an exact multiple of ten, so jumping from 8 to 13 pays nothing.
		comboCount+=combo;
		CheckComboPrize();
		UpdateCombo();
	}
	
	public void AddGradePrize(float factor)
	{
		Debug.Log("<AddGrade> org missRate = "+currentMissRate);
		
		// Scales gradeMiss by (1 - factor) with rounding; 7 misses with factor 0.5 give 3.5 + 0.5,
		// truncated to 4, and factor 1 gives 0.
		scoreTable.gradeMiss=(int)(scoreTable.gradeMiss*(1.0f-factor)+0.5f);
		
		Debug.Log("<AddGrade> new missRate = "+currentMissRate);
		
		UpdateGrade();
	}
	
	public ScoreTable table
	{
		get {
			// Each read stamps the table with the event parser's elapsed time, truncated to an
			// int.
			scoreTable.time=(int)eventParser.time;
			return scoreTable;
		}
	}
	
	public int levelHighScore
	{
		get {
			return levelHighScores[LevelController.level];
		}
	}
	
	public int episodeHighScore
	{
		get {
			int sum=0;
			
			// Both episode bounds are inclusive level indices.
			for(int i=LevelController.episodeStartLevel;i<=LevelController.episodeEndLevel;i++)
				sum+=levelHighScores[i];
			
			return sum;
		}
	}
	
	public int totalHighScore
	{
		get {
			int sum=0;
			
			for(int i=0;i<=LevelController.maxLevel;i++)
				sum+=levelHighScores[i];
			
			return sum;
		}
	}

	public bool lastPlayPassed
	{
		get {
			return scoreTable.passed;
		}
	}
	
	public bool currentLevelPassed
	{
		get {
			return levelPassed[LevelController.level];
		}
	}
	
	public bool currentLevelMaster
	{
		get {
			return levelMaster[LevelController.level];
		}
	}
	
	public int episodePassedCount
	{
		get {
			int count=0;
			
			for(int i=LevelController.episodeStartLevel;i<=LevelController.episodeEndLevel;i++)
				if(levelPassed[i])
					count++;
			
			return count;
		}
	}
	
	public int totalPassedCount
	{
		get {
			int count=0;
			
			for(int i=0;i<=LevelController.maxLevel;i++)
				if(levelPassed[i])
					count++;
			
			return count;
		}
	}
	
	public int episodeMasterCount
	{
		get {
			int count=0;
			
			for(int i=LevelController.episodeStartLevel;i<=LevelController.episodeEndLevel;i++)
				if(levelMaster[i])
					count++;
			
			return count;
		}
	}
	
	public int totalMasterCount
	{
		get {
			int count=0;
			
			for(int i=0;i<=LevelController.maxLevel;i++)
				if(levelMaster[i])
					count++;
			
			return count;
		}
	}
	
	public float currentMissRate
	{
		get {
			// With no notes yet the rate is 1, the worst value, so the gauge reads 0 and no grade
			// is reached.
			if(scoreTable.note==0)
				return 1.0f;
			
			float rate;
			
			// On tablets an OK counts as half a miss; 2 grade misses and 4 OKs over 40 notes give
			// (2+2)/40 = 0.1. The result is capped at 1.
			if(Device.isTablet)
				rate=(scoreTable.gradeMiss+scoreTable.ok*0.5f)/scoreTable.note;
			else
				rate=(float)scoreTable.gradeMiss/(float)scoreTable.note;
			
			if(rate>1.0f)
				rate=1.0f;
			
			return rate;
		}
	}
	
	public void CheckRecord()
	{
		int	level=LevelController.level;
		float missRate=currentMissRate;
		
		if(Device.isTablet)
			Debug.Log("Tablet standard, missRate = "+missRate);
		else
			Debug.Log("Small-device standard, missRate = "+missRate);
		
		RecordController.IncPlayCount();
		
		// Both comparisons are strict; whenever passThreshold is positive, master (half of it)
		// also implies passed.
		if(missRate<passThreshold)
			scoreTable.passed=true;
		if(missRate<masterThreshold)
			scoreTable.master=true;
		
		// The grade multiplier is applied once to the final table score; a master play of 100,000
		// becomes 150,000.
		if(scoreTable.master)
			scoreTable.score=(int)(scoreTable.score*scoreMasterMultiply);
		else if(scoreTable.passed)
			scoreTable.score=(int)(scoreTable.score*scorePassedMultiply);
		
		RecordController.CheckScore(scoreTable.score);
		
		// The comparison uses the high score loaded at LevelReset, so a new record is saved at
		// most once per play.
		if(scoreTable.score>highScore)
		{
			highScore=scoreTable.score;
			levelHighScores[level]=highScore;
			scoreTable.record=true;
			RecordController.ReportHighScore(highScore);
			RecordController.SyncCloudSave();
			RecordController.IncRecordCount();
		}
		
		if(scoreTable.passed)
		{
			levelPassed[level]=true;
			RecordController.ReportPassedProgress();
			RecordController.CheckPassedCount(totalPassedCount);
		}
		
		if(scoreTable.master)
		{
			levelMaster[level]=true;
			RecordController.ReportMasterProgress();
			RecordController.CheckMasterCount(totalMasterCount);
		}
		
		string label=LevelController.GetEnLevelName(level);
		
		// Plays outside hard mode get an " (Easy)" suffix so they are reported separately.
		if(!LevelController.isHardMode)
			label+=" (Easy)";
		
		Analytics.gua.sendEventHit(label,"HighScore",levelHighScores[level].ToString(),levelHighScores[level]);
		Analytics.gua.sendEventHit(label,"Score",scoreTable.score.ToString(),scoreTable.score);
		Analytics.gua.sendEventHit(label,"Note",scoreTable.note.ToString(),scoreTable.note);
		Analytics.gua.sendEventHit(label,"Tap",scoreTable.tap.ToString(),scoreTable.tap);
		Analytics.gua.sendEventHit(label,"Combo",scoreTable.combo.ToString(),scoreTable.combo);
		Analytics.gua.sendEventHit(label,"Perfect",scoreTable.perfect.ToString(),scoreTable.perfect);
		Analytics.gua.sendEventHit(label,"Good",scoreTable.good.ToString(),scoreTable.good);
		Analytics.gua.sendEventHit(label,"OK",scoreTable.ok.ToString(),scoreTable.ok);
		Analytics.gua.sendEventHit(label,"Miss",scoreTable.miss.ToString(),scoreTable.miss);
		
		if(scoreTable.master)
			Analytics.gua.sendEventHit(label,"Grade","Master",100);
		else if(scoreTable.passed)
			Analytics.gua.sendEventHit(label,"Grade","Passed",50);
		else
			Analytics.gua.sendEventHit(label,"Grade",string.Empty,0);
		
		// Fractions are also sent as integers scaled by 1000; a threshold of 0.144 is sent as 144.
		Analytics.gua.sendEventHit(label,"passThreshold",passThreshold.ToString(),(int)(passThreshold*1000.0f));
		Analytics.gua.sendEventHit(label,"missRate",missRate.ToString(),(int)(missRate*1000.0f));
	}
}
