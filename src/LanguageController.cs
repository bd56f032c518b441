/*
 * Holds every player-facing text of the game in three languages (English, Traditional Chinese,
 * Simplified Chinese) and publishes the chosen set through public static fields that other code
 * reads directly. Awake picks a language tag, reading the device locale on Android and using
 * English elsewhere, then hands it to SetLanguage. SetLanguage copies one language's constants and
 * its font into the shared statics. Until some instance's Awake has run, those statics are null.
 * Because they are static, the last instance to run Awake decides the language for the whole game.
 */
using UnityEngine;

public class LanguageController : MonoBehaviour
{
	// attributes
	public Font englishFont;
	/// <summary>
	/// The two Chinese fonts, like englishFont above, are assigned per instance in the Inspector;
	/// SetLanguage picks one of the three as the active font, and defaultFont and levelFont read
	/// englishFont back from the "Game Controller" object.
	/// </summary>
	public Font traditionalChineseFont;
	public Font simplifiedChineseFont;

	/// <summary>
	/// Shared by every instance and set only inside SetLanguage; it stays null before Awake, or
	/// when the chosen Inspector font slot is left empty.
	/// </summary>
	static Font activeFont = null;
	/// <summary>
	/// Holds the resolved tag, "en", "zh-Hant" or "zh-Hans", which selects the switch case in
	/// SetLanguage; it is exposed read-only through the language property.
	/// </summary>
	static private string languageStr = null;

	/// <summary>
	/// Each text comes as a triple of constants suffixed EN, TC and SC; SetLanguage copies exactly
	/// one member of every triple into the matching public static field declared further down.
	/// </summary>
	const string episodeStringEN  = "Episode";
	const string episodeStringTC  = "曲部";
	const string episodeStringSC  = "曲部";

	const string tutorialStringEN = "Tutorial";
	const string tutorialStringTC = "教學";
	const string tutorialStringSC = "教程";
	
	/// <summary>
	/// All three tutorial arrays hold 17 entries, and the same index carries the same message in
	/// each, so swapping the array behind tutorialStrings changes the language without changing any
	/// index. An added or removed step must be changed at the same position in all three arrays.
	/// </summary>
	static readonly string[] tutorialStringsEN = new string[] {
		"The keyboard is \"live\" excepting \nblack ones \n\nPlease try the keys.",
		"Different sounds could be generated \n by the keyboard. \n\nPlease try the keys again.",
		"This is the pitch-bend wheel.\n\nPlease try it with the keys.",
		"Play the right key when the ball \nreaches the bottom.",
		"The key color will be changed \n to the ball color \nwhen the ball is in the range.",
		"Play the right key when the ball \nreaches the bottom !",
		"Good.",
		"There is another \"fireball\" \nfor sustained play in hard mode.",
		"A blue token will be shown on the key \nto indicate sustained play.",
		"Keep the key pressed \nuntil the blue token disappears !",
		"Great !",
		"Please try again !",
		"The COMBO counter \nis shown here as the mutiply rate \nof followed incremental note scores. \n(max 5 times)",
		"Perfect will increase the count, \nGood will keep the count, \nOK will decrease the count, \nMiss will reset it to zero.",
		"\n\nRandom moving icons might be \nshown and clicked for special \nprizes.",
		"Beside the keyboard mode, \nsome levels use drum mode. \n\n Please try the drums and cymbals.",
		"Ok, let's back to the keyboard \nmode and try a simple song.",
	};

	/// <summary>
	/// Traditional Chinese counterpart of tutorialStringsEN, entry for entry in the same order.
	/// </summary>
	static readonly string[] tutorialStringsTC = new string[] {
	    "除黑鍵外琴鍵是可動的；\n\n請試試這些琴鍵。",
	    "鍵盤也可發出不同的音色；\n\n請再試試這些琴鍵。",
	    "這是音高轉輪；\n\n請和其它琴鍵一起試試。",
	    "當音符球到達琴鍵底部時，\n請彈奏正確的琴鍵。",
	    "當音符球進入提示區時，\n琴鍵顏色將轉變為與球色相同。",
	    "當音符球到達琴鍵底部時，\n請彈奏正確的琴鍵 !",
	    "很好。", 
	    "這是另一種音符火球，\n在進階模式中需配合延音彈奏。",
	    "琴鍵上會出現藍色標記，\n以提示需要延音彈奏。",
		"按下並保持標記對應的琴鍵，\n直到藍色標記消失！",
		"很好！",
		"請再試一次！",
		"這是COMBO計數器；\n後續音符累加分數將以此為倍率計算(最高5倍)。",
		"當彈奏出Perfect時，計數器累加；\n彈奏出Good時，計數器維持不變；\n彈奏出OK時，計數器遞減；\n彈奏出Miss時，計數器則歸零。",
		"\n\n隨機的移動圖示可能出現於上方，\n點擊可獲得不同的特殊獎勵。",
		"除鍵盤模式外，\n有些曲目使用鼓組模式。\n\n請試試這些鼓鈸。",
		"好了，我們回到鍵盤模式。\n準備來嘗試一首簡單的曲目。",
	};

	/// <summary>
	/// Simplified Chinese counterpart of tutorialStringsEN, entry for entry in the same order.
	/// </summary>
	static readonly string[] tutorialStringsSC = new string[] {
		"除黑键外琴键是可动的；\n\n请试试这些琴键。",
	    "键盘也可发出不同的音色；\n\n请再试试这些琴键。",
	    "这是音高转轮；\n\n请和其它琴键一起试试。",
	    "当音符球到达琴键底部时，\n请弹奏正确的琴键。",
	    "当音符球进入提示区时，\n琴键颜色将转变为与球色相同。",
	    "当音符球到达琴键底部时，\n请弹奏正确的琴键 !",
	    "很好。", 
	    "这是另一种音符火球，\n在进阶模式中需配合延音弹奏。",
	    "琴键上会出现蓝色标记，\n以提示需要延音弹奏。",
		"按下并保持标记对应的琴键，\n直到蓝色标记消失！",
		"很好！",
		"请再试一次！",
		"这是COMBO计数器；\n后续音符累加分数将以此为倍率计算(最高5倍)。",
		"当弹奏出Perfect时，计数器累加；\n弹奏出Good时，计数器维持不变；\n弹奏出OK时，计数器递减；\n弹奏出Miss时，计数器则归零。",
		"\n\n随机的移动图标可能出现于上方，\n点击可获得不同的特殊奖励。",
		"除键盘模式外，\n有些曲目使用鼓组模式。\n\n请试试这些鼓钹。",
		"好了，我们回到键盘模式。\n准备来尝试一首简单的曲目。",
	};

	/// <summary>
	/// Points at one of the three readonly arrays rather than at a copy, so writing an element
	/// through it would also change that language's source array for the rest of the run.
	/// </summary>
	public static string[] tutorialStrings;

	const string statusStringEN   = "Status";
	const string statusStringTC   = "狀態";
	const string statusStringSC   = "状态";

	const string demoStringEN	  = "Demo";
	const string demoStringTC	  = "示範";
	const string demoStringSC	  = "演示";

	const string purchaseStringEN = "Purchase";
	const string purchaseStringTC = "購買";
	const string purchaseStringSC = "购买";

	const string playStringEN     = "Play";
	const string playStringTC     = "開始";
	const string playStringSC	  = "开始";

	const string requireMasterStringEN = "Please have previous levels passed first.";
	const string requireMasterStringTC = "請先完成前面所有關卡及格(Passed)";
	const string requireMasterStringSC = "请先完成前面所有关卡及格(Passed)";

	/// <summary>
	/// The \n breaks are written into the text itself, so each language's wording is already split
	/// into lines; nothing in this class wraps or measures text.
	/// </summary>
	const string requireShareStringEN = "Please kindly support to purchase or share Adlib \non FB / Twitter once today to play bonus levels.\n(Adlib won't spam, and will only share by your click.)";
	const string requireShareStringTC = "請內購曲部或在臉書/推特上熱心分享Adlib以進入獎勵關卡。\n（Adlib不會自動大量貼文，僅會在您點擊時分享。）";
	const string requireShareStringSC = "请内购曲部或在脸书/推特上热心分享Adlib以进入奖励关卡。\n（Adlib不会自动大量贴文，仅会在您点击时分享。）";

	const string easyModeStringEN = "Mode:EASY";
	const string easyModeStringTC = "模式：初級";
	const string easyModeStringSC = "模式：初级";

	const string hardModeStringEN = "Mode:HARD";
	const string hardModeStringTC = "模式：進階";
	const string hardModeStringSC = "模式：进阶";

	const string resumeStringEN   = "Resume";
	const string resumeStringTC   = "繼續";
	const string resumeStringSC   = "继续";

	const string againStringEN    = "Again";
	const string againStringTC    = "再一次";
	const string againStringSC    = "再一次";

	const string homeStringEN     = "Home";
	const string homeStringTC     = "首頁";
	const string homeStringSC     = "首页";

	const string nextStringEN     = "Next";
	const string nextStringTC     = "下一首";
	const string nextStringSC     = "下一首";

	const string commentStringEN  = "Comment";
	const string commentStringTC  = "評論";
	const string commentStringSC  = "评论";

	const string supportStringEN  = "Support";
	const string supportStringTC  = "支援";
	const string supportStringSC  = "支援";

	const string leaderBoardStringEN = "Boards";
	const string leaderBoardStringTC = "排行榜";
	const string leaderBoardStringSC = "排行榜";

	const string achievementStringEN = "Achieve.";
	const string achievementStringTC = "成就";
	const string achievementStringSC = "成就";

	const string okStringEN  = "OK";
	const string okStringTC  = "好";
	const string okStringSC  = "好";

	const string yesStringEN = "Yes";
	const string yesStringTC = "是";
	const string yesStringSC = "是";

	const string noStringEN  = "No";
	const string noStringTC  = "否";
	const string noStringSC  = "否";


	const string previewStringEN  = "Preview";
	const string previewStringTC  = "簡介";
	const string previewStringSC  = "简介";

	const string totalHighScoreStringEN = "Total High Score:";
	const string totalHighScoreStringTC = "全局總合最高分：";
	const string totalHighScoreStringSC = "全局总合最高分：";

	const string episodeHighScoreStringEN = "Episode High Score:";
	const string episodeHighScoreStringTC = "曲部總合最高分：";
	const string episodeHighScoreStringSC = "曲部总合最高分：";

	const string levelHighScoreStringEN   = "Level High Score:";
	const string levelHighScoreStringTC   = "單曲最高分：";
	const string levelHighScoreStringSC   = "单曲最高分：";

	const string episodePassedRatioStringEN   = "Episode Passed Ratio:";
	const string episodePassedRatioStringTC   = "曲部及格率：";
	const string episodePassedRatioStringSC   = "曲部及格率：";
	
	const string episodeMasterRatioStringEN   = "Episode Master Ratio:";
	const string episodeMasterRatioStringTC   = "曲部專精率：";
	const string episodeMasterRatioStringSC   = "曲部专精率：";

	const string purchaseConfirmationStringEN = "Confirm to buy this item:";
	const string purchaseConfirmationStringTC = "確認購買以下項目：";
	const string purchaseConfirmationStringSC = "确认购买以下项目：";

	const string purchaseProhibitedStringEN = "Purchase function is unavailable now. \n\nPlease check the system setting.";
	const string purchaseProhibitedStringTC = "購買功能目前無法啟動；\n\n請確認系統設定。";
	const string purchaseProhibitedStringSC = "购买功能目前无法启动；\n\n请确认系统设定。";

	const string productFailStringEN = "The request could not be handled now. \n\nPlease check the network or try later.";
	const string productFailStringTC = "目前無法處理此要求；\n\n請檢查網路連接或稍後再試。";
	const string productFailStringSC = "目前无法处理此要求；\n\n请检查网络连接或稍后再试。";

	const string restoreStringEN  = "Restore";
	const string restoreStringTC  = "復原項目";
	const string restoreStringSC  = "复原项目";

	const string pointsStringEN   = "Points";
	const string pointsStringTC   = "點數";
	const string pointsStringSC   = "点数";

	const string waitStringEN 	  = "Please wait...";
	const string waitStringTC 	  = "請稍後...";
	const string waitStringSC 	  = "请稍后...";

	const string shareStringEN    = "Share";
	const string shareStringTC    = "分享";
	const string shareStringSC    = "分享";

	const string shareSuccessfulStringEN = "The sharing was successful.";
	const string shareSuccessfulStringTC = "已成功分享。";
	const string shareSuccessfulStringSC = "已成功分享。";

	const string shareFailStringEN = "The sharing was fail. \n\nPlease check the network setting, account permission or try later.";
	const string shareFailStringTC = "分享失敗。\n\n請確認網路設定、帳號權限或稍後再試。";
	const string shareFailStringSC = "分享失败。\n\n请确认网络设定、账号权限或稍后再试。";

	const string shareChristmasStringEN = "Merry Xmas! ";
	const string shareChristmasStringTC = "耶誕快樂！";
	const string shareChristmasStringSC = "耶诞快乐！";

	const string shareNewYearStringEN = "Happy New Year! ";
	const string shareNewYearStringTC = "新年快樂！";
	const string shareNewYearStringSC = "新年快乐！";

	const string shareChineseNewYearStringEN = "Happy Chinese New Year! ";
	const string shareChineseNewYearStringTC = "恭喜發財馬年如意！";
	const string shareChineseNewYearStringSC = "恭喜发财马年如意！";

	/// <summary>
	/// Unlike the private triples, these share fragments are public constants, so other code can
	/// reach a fixed language's wording directly, regardless of the language currently chosen.
	/// </summary>
	public const string shareAppStringEN = "Just played Adlib and it's really great: ";
	public const string shareAppStringTC = "剛才玩 Adlib 覺得很讚並想推薦給大家：";
	public const string shareAppStringSC = "刚才玩 Adlib 觉得很赞并想推荐给大家：";

	/// <summary>
	/// The EN fragment opens with "&lt;" and levelStringEN opens with "&gt;", while the Chinese
	/// forms use 『 and 』, so a value placed between sharePlayString and levelString ends up
	/// bracketed in every language.
	/// </summary>
	public const string sharePlayStringEN = "Just played Adlib <";
	public const string sharePlayStringTC = "剛才玩 Adlib 『";
	public const string sharePlayStringSC = "刚才玩 Adlib 『";

	/// <summary>
	/// The EN form begins with "&gt; " and ends with a space so that whatever is appended after it
	/// stays separated; the Chinese forms end with a space for the same reason.
	/// </summary>
	public const string levelStringEN = "> level with ";
	public const string levelStringTC = "』關卡 得到 ";
	public const string levelStringSC = "』关卡 得到 ";

	/// <summary>
	/// The EN form starts with a space and the Chinese forms do not, because Chinese text usually
	/// runs on without spaces.
	/// </summary>
	public const string scoreStringEN = " score";
	public const string scoreStringTC = "分";
	public const string scoreStringSC = "分";

	public const string shareScoreStringEN = " and wanna share it with you. ";
	public const string shareScoreStringTC = " 並想分享給大家。";
	public const string shareScoreStringSC = " 并想分享给大家。";

	/// <summary>
	/// Begins with a comma so it can directly follow the score fragment; shareMasterString follows
	/// the same pattern.
	/// </summary>
	public const string sharePassedStringEN = ", <Passed> grade and wanna share it with you: ";
	public const string sharePassedStringTC = "，等級『及格』並想分享給大家：";
	public const string sharePassedStringSC = "，等级『及格』并想分享给大家：";

	public const string shareMasterStringEN = ", <Master> grade and wanna share it with you: ";
	public const string shareMasterStringTC = "，等級『專精』並想分享給大家：";
	public const string shareMasterStringSC = "，等级『专精』并想分享给大家：";

	const string changeUserStringEN = "Change User";
	const string changeUserStringTC = "變更使用者";
	const string changeUserStringSC = "变更使用者";

	const string changeUserLabelStringEN = "The current logged-in user is different to the recorded one. \n\nDo you want to erase records on this device to sync with the user?";
	const string changeUserLabelStringTC = "所登入的使用者並非原記錄使用者；\n\n是否刪除目前裝置上所有記錄以同步登入帳號的記錄？";
	const string changeUserLabelStringSC = "所登入的使用者并非原记录使用者；\n\n是否删除目前装置上所有记录以同步登入账号的记录？";

	const string demoNoteStringEN = "This is free short demo";
	const string demoNoteStringTC = "此僅為免費簡短示範";
	const string demoNoteStringSC = "此仅为免费简短演示";

	const string iapNoteStringEN = "Get master grade of all previous episode levels \nfor 50% price off of this episode !";
	const string iapNoteStringTC = "完成前一曲部所有關卡專精(Master)\n可獲得此曲部五折優惠";
	const string iapNoteStringSC = "完成前一曲部所有关卡专精(Master)\n可获得此曲部五折优惠";

	const string iapOffStringEN = "You have got 50% off for this episode !";
	const string iapOffStringTC = "您已獲得此曲部五折優惠";
	const string iapOffStringSC = "您已获得此曲部五折优惠";

	const string episodeHintStringEN = "Click numbers to change episodes";
	const string episodeHintStringTC = "點擊數字可更換曲部";
	const string episodeHintStringSC = "点击数字可更换曲部";

	const string slideHintStringEN = "Slide to change levels";
	const string slideHintStringTC = "滑動螢幕可更換關卡";
	const string slideHintStringSC = "滑动屏幕可更换关卡";

	const string newsStringEN = "Adlib News";
	const string newsStringTC = "Adlib 訊息";
	const string newsStringSC = "Adlib 讯息";

	/// <summary>
	/// Returns null until Awake has run. After that it holds one of "en", "zh-Hant" or "zh-Hans",
	/// never the raw Android locale text.
	/// </summary>
	public static string language {
		get { return languageStr; }
	}

	/// <summary>
	/// Returns whichever of the three Inspector fonts SetLanguage chose, or null before Awake.
	/// </summary>
	public static Font font {
		get { return activeFont; }
	}

	/// <summary>
	/// Looks up the scene object named "Game Controller" by name on every access and returns that
	/// object's englishFont, not the font of the instance whose Awake ran. If no active object has
	/// that name, or it lacks this component, the access throws a NullReferenceException.
	/// </summary>
	public static Font defaultFont {
		get { return GameObject.Find("Game Controller").GetComponent<LanguageController>().englishFont; }
	}

	/// <summary>
	/// Returns the language font only when LevelController.episode is 0; for any other value it
	/// returns englishFont, found by the same name lookup as defaultFont. For example, with episode
	/// 2 and the language "zh-Hant", it returns englishFont.
	/// </summary>
	public static Font levelFont {
		get { 
			if (LevelController.episode==0) {
				return activeFont; 
			} else {
				return GameObject.Find("Game Controller").GetComponent<LanguageController>().englishFont; 
			}
		}
	}

	/// <summary>
	/// These fields start as null and are filled only by SetLanguage. Code that reads them before
	/// any Awake has run gets null, and any field that a SetLanguage case skips keeps its earlier
	/// value.
	/// </summary>
	public static string episodeString;
	public static string tutorialString;
	public static string statusString;
	public static string demoString;
	public static string purchaseString;
	public static string playString;
	public static string requireMasterString;
	public static string requireShareString;
	public static string easyModeString;
	public static string hardModeString;
	public static string resumeString;
	public static string againString;
	public static string homeString;
	public static string nextString;
	public static string commentString;
	public static string supportString;
	public static string leaderBoardString;
	public static string achievementString;
	public static string okString;
	public static string yesString;
	public static string noString;
	public static string previewString;
	public static string totalHighScoreString;
	public static string episodeHighScoreString;
	public static string levelHighScoreString;
	public static string episodePassedRatioString;
	public static string episodeMasterRatioString;
	public static string purchaseConfirmationString; 
	public static string purchaseProhibitedString;
	public static string productFailString;
	public static string restoreString;
	public static string pointsString;
	public static string waitString;
	public static string shareString;
	public static string shareSuccessfulString;
	public static string shareFailString;
	public static string shareChristmasString;
	public static string shareNewYearString;
	public static string shareChineseNewYearString;
	public static string shareAppString;
	public static string sharePlayString;
	public static string levelString;
	public static string scoreString;
	public static string shareScoreString;
	public static string sharePassedString;
	public static string shareMasterString;
	public static string changeUserString;
	public static string changeUserLabelString;
	public static string demoNoteString;
	public static string iapNoteString;
	public static string iapOffString;
	public static string episodeHintString;
	public static string slideHintString;
	public static string newsString;

	/// <summary>
	/// Unity calls Awake once for each instance when it loads, before Start. Every instance
	/// overwrites the shared statics, so it only matters which instance runs last.
	/// </summary>
	void Awake()
	{
		// English is the starting value, so on any platform other than Android the game is always
		// shown in English.
		languageStr = "en";
		if (Application.platform == RuntimePlatform.Android) {
			// The using blocks release the Java-side references once the locale text has been
			// read, so nothing stays held after Awake.
			using (AndroidJavaClass cls = new AndroidJavaClass("java.util.Locale")) {
				using (AndroidJavaObject loc = cls.CallStatic<AndroidJavaObject>("getDefault")){
					// Java's Locale.toString gives forms such as "en_US" or "zh_TW", with an
					// underscore, which differ from the "zh-Hant" and "zh-Hans" tags that
					// SetLanguage matches.
					languageStr = loc.Call<string>("toString");
				}
			}

			// need to distinguish between Traditional Chinese and Simplified Chinese): 
			switch (languageStr) {
			// Only the exact texts "zh_TW" and "zh_CN" are matched. A string with any extra part,
			// or another Chinese region such as "zh_HK", falls to the default branch and becomes
			// English.
			case "zh_TW":
				languageStr = "zh-Hant";
				break;
			case "zh_CN":
				languageStr = "zh-Hans";
				break;
			// Every locale other than the two matched ones is turned into "en" here, so
			// SetLanguage on Android only ever receives one of three tags.
			default:
				languageStr = "en";
				break;			
			}
		}

		// Passes the static field as the argument; inside SetLanguage the parameter of the same
		// name hides that field, and SetLanguage never writes to the field itself.
		SetLanguage(languageStr);
	}

	/// <summary>
	/// Reads the font fields of the instance it runs on, so the active font comes from whichever
	/// component called it, while the strings come from constants shared by all instances. Each
	/// case assigns the same list of statics. A new text needs an assignment in all three cases, or
	/// it stays null or stale for the missing language.
	/// </summary>
	void SetLanguage(string languageStr)
	{
		// A C# switch on a null string matches no case, so null also ends in the English default.
		switch (languageStr) {
		case "zh-Hant": // TC
			// If traditionalChineseFont was not assigned in the Inspector, activeFont becomes null
			// here even though the texts are Chinese.
			activeFont = traditionalChineseFont;
			// Only the array reference changes; the 17 entries keep the same index order as the
			// English array.
			tutorialStrings = tutorialStringsTC;
			episodeString = episodeStringTC;
			tutorialString = tutorialStringTC;
			statusString = statusStringTC;
			demoString = demoStringTC;
			purchaseString = purchaseStringTC;
			playString = playStringTC;
			resumeString = resumeStringTC;
			againString = againStringTC;
			homeString = homeStringTC;
			nextString = nextStringTC;
			requireMasterString = requireMasterStringTC;
			requireShareString = requireShareStringTC;
			easyModeString = easyModeStringTC;
			hardModeString = hardModeStringTC;
			commentString = commentStringTC;
			supportString = supportStringTC;
			leaderBoardString = leaderBoardStringTC;
			achievementString = achievementStringTC;
			okString = okStringTC;
			yesString = yesStringTC;
			noString = noStringTC;
			previewString = previewStringTC;
			totalHighScoreString = totalHighScoreStringTC;
			episodeHighScoreString = episodeHighScoreStringTC;
			levelHighScoreString = levelHighScoreStringTC;
			episodePassedRatioString = episodePassedRatioStringTC;
			episodeMasterRatioString = episodeMasterRatioStringTC;
			purchaseConfirmationString = purchaseConfirmationStringTC;
			purchaseProhibitedString = purchaseProhibitedStringTC;
			productFailString = productFailStringTC;
			restoreString = restoreStringTC;
			pointsString = pointsStringTC;
			waitString = waitStringTC;
			shareString = shareStringTC;
			shareSuccessfulString = shareSuccessfulStringTC;
			shareFailString = shareFailStringTC;
			shareChristmasString = shareChristmasStringTC;
			shareNewYearString = shareNewYearStringTC;
			shareChineseNewYearString = shareChineseNewYearStringTC;
			shareAppString = shareAppStringTC;
			sharePlayString = sharePlayStringTC;
			levelString = levelStringTC;
			scoreString = scoreStringTC;
			shareScoreString = shareScoreStringTC;
			sharePassedString = sharePassedStringTC;
			shareMasterString = shareMasterStringTC;
			changeUserString = changeUserStringTC;
			changeUserLabelString = changeUserLabelStringTC;
			demoNoteString = demoNoteStringTC;
			iapNoteString = iapNoteStringTC;
			iapOffString = iapOffStringTC;
			episodeHintString = episodeHintStringTC;
			slideHintString = slideHintStringTC;
			newsString = newsStringTC;
			break;

		// Same assignments as the Traditional Chinese case, but from the SC constants and
		// simplifiedChineseFont. Several SC constants have the same text as their TC twins, such
		// as episodeStringSC and okStringSC, yet they are still assigned separately.
		case "zh-Hans": // SC
			activeFont = simplifiedChineseFont;
			tutorialStrings = tutorialStringsSC;
			episodeString = episodeStringSC;
			tutorialString = tutorialStringSC;
			statusString = statusStringSC;
			demoString = demoStringSC;
			purchaseString = purchaseStringSC;
			playString = playStringSC;
			resumeString = resumeStringSC;
			againString = againStringSC;
			homeString = homeStringSC;
			nextString = nextStringSC;
			requireMasterString = requireMasterStringSC;
			requireShareString = requireShareStringSC;
			easyModeString = easyModeStringSC;
			hardModeString = hardModeStringSC;
			commentString = commentStringSC;
			supportString = supportStringSC;
			leaderBoardString = leaderBoardStringSC;
			achievementString = achievementStringSC;
			okString = okStringSC;
			yesString = yesStringSC;
			noString = noStringSC;
			previewString = previewStringSC;
			totalHighScoreString = totalHighScoreStringSC;
			episodeHighScoreString = episodeHighScoreStringSC;
			levelHighScoreString = levelHighScoreStringSC;
			episodePassedRatioString = episodePassedRatioStringSC;
			episodeMasterRatioString = episodeMasterRatioStringSC;
			purchaseConfirmationString = purchaseConfirmationStringSC;
			purchaseProhibitedString = purchaseProhibitedStringSC;
			productFailString = productFailStringSC;
			restoreString = restoreStringSC;
			pointsString = pointsStringSC;
			waitString = waitStringSC;
			shareString = shareStringSC;
			shareSuccessfulString = shareSuccessfulStringSC;
			shareFailString = shareFailStringSC;
			shareChristmasString = shareChristmasStringSC;
			shareNewYearString = shareNewYearStringSC;
			shareChineseNewYearString = shareChineseNewYearStringSC;
			shareAppString = shareAppStringSC;
			sharePlayString = sharePlayStringSC;
			levelString = levelStringSC;
			scoreString = scoreStringSC;
			shareScoreString = shareScoreStringSC;
			sharePassedString = sharePassedStringSC;
			shareMasterString = shareMasterStringSC;
			changeUserString = changeUserStringSC;
			changeUserLabelString = changeUserLabelStringSC;
			demoNoteString = demoNoteStringSC;
			iapNoteString = iapNoteStringSC;
			iapOffString = iapOffStringSC;
			episodeHintString = episodeHintStringSC;
			slideHintString = slideHintStringSC;
			newsString = newsStringSC;
			break;

		// Catches "en" and any tag that is neither "zh-Hant" nor "zh-Hans". On non-Android
		// platforms, and for every unmatched Android locale, the game therefore always ends up in
		// English.
		default: 
			// englishFont serves here as the active font, which is the same font that defaultFont
			// and levelFont return, so in English every font property points at the same font.
			activeFont = englishFont;
			tutorialStrings = tutorialStringsEN;
			episodeString = episodeStringEN;
			tutorialString = tutorialStringEN;
			statusString = statusStringEN;
			demoString = demoStringEN;
			purchaseString = purchaseStringEN;
			playString = playStringEN;
			resumeString = resumeStringEN;
			againString = againStringEN;
			homeString = homeStringEN;
			nextString = nextStringEN;
			requireMasterString = requireMasterStringEN;
			requireShareString = requireShareStringEN;
			easyModeString = easyModeStringEN;
			hardModeString = hardModeStringEN;
			commentString = commentStringEN;
			supportString = supportStringEN;
			leaderBoardString = leaderBoardStringEN;
			achievementString = achievementStringEN;
			okString = okStringEN;
			yesString = yesStringEN;
			noString = noStringEN;
			previewString = previewStringEN;
			totalHighScoreString = totalHighScoreStringEN;
			episodeHighScoreString = episodeHighScoreStringEN;
			levelHighScoreString = levelHighScoreStringEN;
			episodePassedRatioString = episodePassedRatioStringEN;
			episodeMasterRatioString = episodeMasterRatioStringEN;
			purchaseConfirmationString = purchaseConfirmationStringEN;
			purchaseProhibitedString = purchaseProhibitedStringEN;
			productFailString = productFailStringEN;
			restoreString = restoreStringEN;
			pointsString = pointsStringEN;
			waitString = waitStringEN;
			shareString = shareStringEN;
			shareSuccessfulString = shareSuccessfulStringEN;
			shareFailString = shareFailStringEN;
			shareChristmasString = shareChristmasStringEN;
			shareNewYearString = shareNewYearStringEN;
			shareChineseNewYearString = shareChineseNewYearStringEN;
			shareAppString = shareAppStringEN;
			sharePlayString = sharePlayStringEN;
			levelString = levelStringEN;
			scoreString = scoreStringEN;
			shareScoreString = shareScoreStringEN;
			sharePassedString = sharePassedStringEN;
			shareMasterString = shareMasterStringEN;
			changeUserString = changeUserStringEN;
			changeUserLabelString = changeUserLabelStringEN;
			demoNoteString = demoNoteStringEN;
			iapNoteString = iapNoteStringEN;
			iapOffString = iapOffStringEN;
			episodeHintString = episodeHintStringEN;
			slideHintString = slideHintStringEN;
			newsString = newsStringEN;
			break;

		}
	}
}
