/*
 * Keeps the active level index and game settings as static state shared by the home screen and the
 * game scenes, restoring them from PlayerPrefs in Awake and saving the level before each scene
 * load. Level indices address parallel name and effect tables, where an empty name is a gap that
 * navigation skips, and episodeLevels gives each episode's first index. Lock decisions combine
 * per-episode licenses read from hashed PlayerPrefs entries with PointController's coin balance
 * and with ScoreController and SocialController state. Init must run after those objects exist and
 * before CheckLevelLock, CheckEpisodeLock or the load methods use them.
 */
using UnityEngine;

/// <summary>
/// 控制关卡互动，保存读取游戏状态等，处理大部分游戏逻辑。
/// 包含所有游戏内场景互相转换和序列切换。Questions信息在SceneController里。
/// 包含所有对PlayerPrefs的调用。
/// </summary>
public class LevelController : MonoBehaviour
{
    /// <summary>
    /// When true, LoadLevel charges demo points instead of play points, PlayController skips
    /// scoring, and LoadNextLevel may continue into a locked level as long as it does not start an
    /// episode.
    /// </summary>
    public static bool demo = false;

    static PointController pointController;
    static ScoreController scoreController;
    static SocialController socialController;
    public const string easyNameSuffix = "Easy";
    public const string episodeKeyPrefix = "LicenseEpisode";
    public const string easyKeyboardKey = "LicenseEasyKeyboard";
    const string activeLevelKey = "ActiveLevel";
    const string hardModeKey = "HardMode";

    /// <summary>
    /// First level index of each episode, in ascending order, which FindEpisode relies on. With
    /// four entries maxEpisode is 3, and the last episode runs to maxLevel.
    /// </summary>
    public static readonly int[] episodeLevels = new int[] { 0, 10, 20, 30 };

    // 执行分享后通关修改为Store需求的最大够解锁的关卡序号。
    const int lastFreeLevel = 2;
    // 解锁所需要通关的最小Episode
    const int requestMasterLevel = 3;
    /// <summary>
    /// GetEnLevelName joins this with the episode number and the level name, e.g. "Episode1/Jingle
    /// Bells" for level 10.
    /// </summary>
    const string episodePrefix = "Episode";

    /// <summary>
    /// Current level index; episode, levelName, levelEffect, isLicensed and isLocked are all
    /// derived from it, and SaveLevel persists it.
    /// </summary>
    static int activeLevel;
    static bool hardMode;
    static bool firstLaunch;
    /// <summary>
    /// Set once LoadLevel has charged points for the current level; while set, CheckLevelLock
    /// reports every level unlocked. LoadHome and LoadNextLevel clear it.
    /// </summary>
    static bool levelPaid;
    /// <summary>
    /// Indexed by level, and also used as the scene name passed to Application.LoadLevel. The empty
    /// entry at index 9 is a gap so that episode 1 starts at 10; with 40 entries maxLevel is 39.
    /// </summary>
    static string[] levelNames = new string[] {
        "Tutorial", "Breeze", "Let's Have Fun", "Silent Night", "Move",
        "The Popping", "The Heat", "DJ's Rap", "Night Cruise",
        // jump line
        string.Empty,
        "Jingle Bells",  "Back to The History", "The Band", "A Chinese Tune",
        "Got a Trick", "A Young Heart", "Super Guitar", "Get Up",
        "Winter Rain", "At Leisure", "Silky Night", "A Story",
        "Courage",
        "A Place in Heaven",  "Happy Train", "Yeh Yeh Yeh", "Super Drummer",
        "E.Heart", "Search", "Sailing", "Adlib Epic", "A Long Journey",
        "Reach Up", "Sincerity", "Joyful House", "The Band 2",
        "Slow Emotion", "Disco Age", "Where's My Shoes", "The Beauty"
    };
    // Same order with levels
    static readonly string[] levelEffects = new string[] {
        string.Empty, string.Empty, string.Empty,
        "Snow Flakes 03", string.Empty, string.Empty, string.Empty, string.Empty,
        string.Empty, string.Empty, "Snow Flakes 03", string.Empty,
        string.Empty, string.Empty, string.Empty, string.Empty,
        string.Empty, string.Empty, "Rain 01", string.Empty,
        string.Empty, string.Empty, "Snow Flakes 03", string.Empty,
        string.Empty, "Soap Bubbles", string.Empty, string.Empty,
        string.Empty, string.Empty, string.Empty, string.Empty,
        string.Empty, string.Empty, string.Empty, string.Empty,
        string.Empty, string.Empty, string.Empty, string.Empty
    };
    /// <summary>
    /// Episode 0 starts licensed; Awake rewrites entries 1 to maxEpisode, and LicenseEpisode sets
    /// one at runtime without writing PlayerPrefs.
    /// </summary>
    static bool[] episodeLicenses = new bool[] { true, false, false, false };

    void Awake()
    {
        if (PlayerPrefs.HasKey(activeLevelKey))
        {
            activeLevel = PlayerPrefs.GetInt(activeLevelKey);
            // The range test short-circuits, so GetEnLevelName is only reached with an in-range
            // index; a saved level outside 0..maxLevel falls back to the tutorial.
            if (activeLevel < 0 || activeLevel > maxLevel || GetEnLevelName(activeLevel) == string.Empty)
            {
                activeLevel = 0;
            }
            firstLaunch = false;
        }
        else
        {
            // No saved level means first launch: start at the tutorial and store it so the next
            // launch finds the key.
            activeLevel = 0;
            SaveLevel();
            firstLaunch = true;
        }

        hardMode = false;
        if (PlayerPrefs.HasKey(hardModeKey) && PlayerPrefs.GetInt(hardModeKey) > 0)
        {
            hardMode = true;
        }

        for (int i = 1; i <= maxEpisode; ++i)
        {
            if (PlayerPrefs.HasKey(episodeKeyPrefix + i))
            {
                string license = PlayerPrefs.GetString(episodeKeyPrefix + i);
                // A license counts only if the stored string equals Crypto.Hash of its own key; on
                // a mismatch the entry keeps its previous value, which is false on a fresh start.
                if (Crypto.Hash(episodeKeyPrefix + i) == license)
                {
                    episodeLicenses[i] = true;
                }
            }
            else if (Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.OSXEditor)
            {
                // In the editor, an episode with no stored license is treated as licensed.
                episodeLicenses[i] = true;
            }
            else
            {
                episodeLicenses[i] = false;
            }
        }

        levelPaid = false;
    }

    public static void Init()
    {
        // From home VS game current limit.
        if (GameObject.Find("Point System") != null)
            pointController = GameObject.Find("Point System").GetComponent<PointController>();
        scoreController = GameObject.Find("Score Board(Clone)").GetComponent<ScoreController>();
        socialController = GameObject.Find("Score Board(Clone)").GetComponent<SocialController>();
    }

    public static bool isFirstLaunch
    {
        get
        {
            return firstLaunch;
        }
    }

    public static bool isHardMode
    {
        get
        {
            // The tutorial always reports hard mode, whatever was saved.
            if (activeLevel == 0)
            {
                return true;
            }
            return hardMode;
        }
        set
        {
            hardMode = value;
            if (hardMode)
            {
                PlayerPrefs.SetInt(hardModeKey, 1);
            }
            else
            {
                PlayerPrefs.SetInt(hardModeKey, 0);
            }
        }
    }

    public static bool easyKeyboard
    {
        get
        {
            return false;
        }
    }

    public static int maxEpisode
    {
        get
        {
            return episodeLevels.Length - 1;
        }
    }

    public static int maxLevel
    {
        get
        {
            // Walks back over trailing empty names to the last playable index.
            int max = levelNames.Length - 1;
            while (levelNames[max] == string.Empty)
            {
                --max;
            }
            return max;
        }
    }

    public static int episode
    {
        get
        {
            return FindEpisode(activeLevel);
        }
    }

    public static int episodeStartLevel
    {
        get
        {
            return episodeLevels[episode];
        }
    }

    public static int episodeEndLevel
    {
        get
        {
            // The last episode ends at maxLevel; any other ends one before the next episode's
            // start, stepping back over gaps. Episode 0: 10 - 1 = 9, name empty, so it ends at 8.
            if (episode >= maxEpisode)
                return maxLevel;
            int end = episodeLevels[episode + 1] - 1;
            while (levelNames[end] == string.Empty)
            {
                --end;
            }
            return end;
        }
    }

    public static int episodeTotalLevelCount
    {
        get
        {
            // Episode 0 covers 0 to 8, giving 8 - 0 + 1 = 9; PointController compares this against
            // the mastered count to choose a discounted price.
            return episodeEndLevel - episodeStartLevel + 1;
        }
    }

    public static int level
    {
        get
        {
            return activeLevel;
        }
        set
        {
            activeLevel = value;
            // The value is stored even when out of range; the error is only logged.
            if (activeLevel < 0 || activeLevel > maxLevel)
            {
                Debug.LogError("activeLevel out of range: " + activeLevel);
            }
        }
    }

    public static int lastLevel
    {
        get
        {
            // Steps back until a non-empty name: from 10, index 9 is empty so the result is 8.
            // Below 0 it logs, pauses the editor and returns -1.
            int targetLevel = activeLevel;
            while (true)
            {
                --targetLevel;
                if (targetLevel < 0)
                {
                    Debug.LogError("targetLevel out of range: " + targetLevel);
                    Debug.Break();
                    break;
                }

                if (levelNames[targetLevel] != string.Empty)
                {
                    break;
                }
            }
            return targetLevel;
        }
    }

    public static int nextLevel
    {
        get
        {
            // Steps forward until a non-empty name: from 8, index 9 is empty so the result is 10.
            // Past maxLevel it logs, pauses the editor and returns maxLevel + 1.
            int targetLevel = activeLevel;
            while (true)
            {
                ++targetLevel;
                if (targetLevel > maxLevel)
                {
                    Debug.LogError("targetLevel out of range: " + targetLevel);
                    Debug.Break();
                    break;
                }

                if (levelNames[targetLevel] != string.Empty)
                {
                    break;
                }
            }
            return targetLevel;
        }
    }

    public static string levelName
    {
        get
        {
            if (level == 0)
            {
                return LanguageController.tutorialString;
            }
            return levelNames[activeLevel];
        }
    }

    public static string levelEffect
    {
        get
        {
            return levelEffects[activeLevel];
        }
    }

    public static bool hasPurchased
    {
        get
        {
            // Counts as purchased if any episode after the free episode is licensed or the coin
            // balance is positive. It finds "Point System" on every call, so that object must
            // exist.
            PointController point = GameObject.Find("Point System").GetComponent<PointController>();
            bool purchased = false;
            for (int i = FindEpisode(lastFreeLevel) + 1; i <= maxEpisode; ++i)
            {
                if (episodeLicenses[i])
                    purchased = true;
            }

            if (point.balance > 0)
                purchased = true;

            return purchased;
        }
    }

    /// <summary>
    /// 当前level是否是解锁状态
    /// <remarks>必须选中关卡之后才可以调用</remarks>
    /// </summary>
    public static bool isLicensed
    {
        get
        {
            return episodeLicenses[episode];
        }
    }

    /// <summary>
    /// 当前level是否是解锁关卡
    /// <remarks>必须选中关卡之后才可以调用</remarks>
    /// </summary>
    public static bool isLocked
    {
        get
        {
            return CheckLevelLock(activeLevel) != LevelLockStatus.Unlocked;
        }
    }

    public static bool isPaid
    {
        get
        {
            return levelPaid;
        }
    }

    public static LevelLockStatus CheckLevelLock(int level)
    {
        int levelEpisode = FindEpisode(level);
        // Levels 0 to lastFreeLevel and a level already paid for are always open.
        if (level <= lastFreeLevel || levelPaid)
        {
            return LevelLockStatus.Unlocked;
        }

        // Paid episodes need a license, or a purse that PointController reports as able to cover
        // the play cost.
        if (levelEpisode > FindEpisode(lastFreeLevel))
        {
            if (!episodeLicenses[levelEpisode] && pointController.CheckEpisodeLock(levelEpisode))
            {
                return LevelLockStatus.RequirePurchase;
            }
            return LevelLockStatus.Unlocked;
        }
        else if (levelEpisode <= FindEpisode(lastFreeLevel) && Application.platform != RuntimePlatform.WindowsEditor && Application.platform != RuntimePlatform.OSXEditor)
        {
            // Inside the free episode, outside the editor, level requestMasterLevel (3) needs
            // levels 0, 1 and 2 all passed; the other levels of that episode need a share today or
            // any purchase.
            if (level == requestMasterLevel)
            {
                for (int i = 0; i < level; ++i)
                {
                    if (!scoreController.levelPassed[i])
                    {
                        return LevelLockStatus.RequireMasterGrades;
                        
                    }
                }
                return LevelLockStatus.Unlocked;
            }
            else if (!socialController.hasSharedToday && !hasPurchased)
            {
                return LevelLockStatus.RequireShareToday;
            }
        }
        return LevelLockStatus.Unlocked;
    }

    /// <summary>
    /// 设定当前为上一个Episode开头的关卡
    /// <remarks>用于解锁课程弹窗选择返回</remarks>
    /// </summary>
    public static void MoveToLastEpisode()
    {
        // From level 15 (episode 1) this moves to level 0; in episode 0 the level is left
        // unchanged.
        if (episode > 0)
        {
            activeLevel = episodeLevels[episode - 1];
        }
    }

    public static void MoveToLastLevel()
    {
        activeLevel = lastLevel;
    }

    public static void MoveToNextLevel()
    {
        activeLevel = nextLevel;
    }

    /// <summary>
    /// 判断ActiveLevel是否是解锁Level，显示"锁"图标
    /// </summary>
    public static bool CheckEpisodeLock(int episode)
    {
        // A license overrides the purse check; otherwise the level is locked when the purse is off
        // or the balance is below the play cost.
        if (episodeLicenses[episode])
        {
            return false;
        }
        return pointController.CheckEpisodeLock(episode);
    }

    public static string GetEnLevelName(int level)
    {
        return episodePrefix + FindEpisode(level) + "/" + levelNames[level];
    }

    public static void LoadHome()
    {
        // Saving first means the home screen reopens on the level just left; re-enabling
        // pointController brings its purse UI back.
        SaveLevel();
        levelPaid = false;
        pointController.enabled = true;
        Application.LoadLevel("Home");
    }

    public static void LoadLevel()
    {
        SaveLevel();

        // A build that is not genuine is sent home unpaid before any points are charged.
        if (!Application.genuine)
        {
            Debug.LogError("Integrity error !");
            levelPaid = false;
            Application.LoadLevel("Home");
            return;
        }


        if (!Application.genuine)
        {
            Debug.LogError("Integrity error !");
            levelPaid = false;
            Application.LoadLevel("Home");
            return;
        }

        // An unlicensed episode is charged only when the purse can cover it; levelPaid then keeps
        // the level unlocked for this run.
        if (!isLicensed && !pointController.CheckEpisodeLock(episode))
        {
            if (demo)
            {
                pointController.ConsumeDemoPoint();
            }
            else
            {
                pointController.ConsumePlayPoint();
            }
            levelPaid = true;
        }
        else
        {
            levelPaid = false;
        }

        // Disabling pointController hides all of its GUI elements through its OnDisable during
        // play.
        pointController.enabled = false;
        Debug.Log("<LoadLevel> " + levelNames[activeLevel]);
        Application.LoadLevel(levelNames[activeLevel]);
    }

    public static void LoadNextLevel()
    {
        // At the last level there is nowhere to advance, so the game returns home.
        if (activeLevel >= maxLevel)
        {
            LoadHome();
            return;
        }

        activeLevel = nextLevel;
        // Clearing levelPaid first makes isLocked judge the new level on its own terms rather than
        // the payment for the previous one.
        levelPaid = false;

        if (isLocked)
        {
            // Outside demo a locked next level goes home; in demo only the start of a new episode
            // does, and LoadLevel charges again otherwise.
            if (!demo ||
                activeLevel == episodeStartLevel)
            {
                LoadHome();
                return;
            }
        }

        LoadLevel();
    }

    public static int FindEpisode(int level)
    {
        // Returns the highest episode whose start is not above the level: 15 fails 30 and 20 and
        // passes 10, giving 1. A negative level returns -1.
        for (int i = maxEpisode; i >= 0; --i)
        {
            if (level >= episodeLevels[i])
            {
                return i;
            }
        }
        return -1;
    }

    public static void LicenseEpisode(int i)
    {
        episodeLicenses[i] = true;
    }

    static void SaveLevel()
    {
        // Writes only the active level; PlayerPrefs itself decides when it reaches disk.
        PlayerPrefs.SetInt(activeLevelKey, activeLevel);
    }
}
