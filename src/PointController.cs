/*
 * Holds the player's coin balance, restoring it in Awake from encrypted PlayerPrefs and checking a
 * separately stored salt, and saving it again with a fresh salt after each change. Prices for demo
 * and full play depend on the episode and are discounted when the previous episode is fully
 * mastered; LevelController asks CheckEpisodeLock whether a level is affordable and then calls a
 * Consume method. A clickable purse turns spending on and off, and Show displays the balance and
 * briefly fades the two prices in and out. Awake leaves the component disabled, so Update and
 * OnGUI run only after Show or LevelController.LoadHome enables it, and Init must run before the
 * cost getters are used.
 */
using UnityEngine;
using System;

public class PointController : MonoBehaviour
{
    private ScoreController scoreController;
    private HomeController homeController;
    private GUITexture purseOnTexture;
    private GUITexture purseOffTexture;
    private GUITexture playTexture;
    private GUITexture demoTexture;
    private GUIText pursePointText;
    private GUIText demoPointText;
    private GUIText playPointText;
    private GUIStyle buttonStyle = new GUIStyle();

    /// <summary>
    /// Indexed by episode; episode 0 is free, and the special arrays hold the discounted prices.
    /// </summary>
    readonly int[] episodeDemoCosts = new int[] { 0, 2, 2, 4 };
    readonly int[] episodeDemoSpecialCosts = new int[] { 0, 1, 1, 2 };
    readonly int[] episodePlayCosts = new int[] { 0, 4, 4, 8 };
    readonly int[] episodePlaySpecialCosts = new int[] { 0, 2, 2, 4 };
    /// <summary>
    /// Fade progress per second, so a fade lasts two seconds.
    /// </summary>
    const float fadeSpeed = 0.5f;
    const string pointKey = "General";
    const string pointSaltKey = "Salt";
    const string pointFake1Key = "Sweet";
    const string pointFake2Key = "Spicy";
    const string pointFake3Key = "Hot";
    /// <summary>
    /// Upper bound on a valid balance; a loaded value outside 0..200 is reset to 0.
    /// </summary>
    const int maxPoint = 200;
    const int chargeUnitPoint = 100;
    Color textureFullColor;
    Color textureClearColor;
    Color textFullColor;
    Color textHalfColor;
    Color textClearColor;
    Rect pursePos;
    int point;
    UIState state;
    float time;
    bool purseEnabled;

    void Awake()
    {
        purseOnTexture = GameObject.Find("Point System/Purse/Gold Coins On").guiTexture;
        purseOffTexture = GameObject.Find("Point System/Purse/Gold Coins Off").guiTexture;
        demoTexture = GameObject.Find("Point System/Demo Cost/Gold Coin").guiTexture;
        playTexture = GameObject.Find("Point System/Play Cost/Gold Coin").guiTexture;
        pursePointText = GameObject.Find("Point System/Purse/Point Text").guiText;
        demoPointText = GameObject.Find("Point System/Demo Cost/Point Text").guiText;
        playPointText = GameObject.Find("Point System/Play Cost/Point Text").guiText;

        // Full, half-alpha and fully transparent versions of the original colours serve as fade
        // endpoints and purse on and off looks.
        textureFullColor = textureClearColor = purseOnTexture.color;
        textureClearColor.a = 0f;
        textFullColor = textHalfColor = textClearColor = pursePointText.color;
        textHalfColor.a *= 0.5f;
        textClearColor.a = 0f;

        // Widths are divided by screenFactor, and everything starts hidden until Show reveals it.
        foreach (GUITexture texture in GetComponentsInChildren<GUITexture>())
        {
            Vector3 scale = texture.transform.localScale;
            scale.x /= Device.screenFactor;
            texture.transform.localScale = scale;
            texture.enabled = false;
        }

        foreach (GUIText text in GetComponentsInChildren<GUIText>())
        {
            text.fontSize = (int)(text.fontSize * Device.fontSizeRatio);
            text.enabled = false;
        }

        // GUITexture positions are centre-based viewport values with y measured from the bottom,
        // while GUI rects start at the top-left, hence 1 - (y + h/2). Example: centre (0.1, 0.9),
        // size 0.1 by 0.1 on 1000 by 500 gives the rect 50, 25, 100, 50.
        pursePos = new Rect((purseOnTexture.transform.position.x - purseOnTexture.transform.localScale.x / 2)
            * Screen.width,
            (1f - (purseOnTexture.transform.position.y + purseOnTexture.transform.localScale.y / 2))
            * Screen.height,
            purseOnTexture.transform.localScale.x * Screen.width,
            purseOnTexture.transform.localScale.y * Screen.height);

        point = 0;
        purseEnabled = false;
        state = UIState.Stop;

        if (PlayerPrefs.HasKey(pointKey) && PlayerPrefs.HasKey(pointSaltKey))
        {
            string temp = Crypto.Decrypt(PlayerPrefs.GetString(pointKey));
            string tempSalt = Crypto.Decrypt(PlayerPrefs.GetString(pointSaltKey));
            // The stored text has the form "points,salt" and is accepted only when its salt equals
            // the separately stored salt.
            if (temp != null && tempSalt != null)
            {
                string[] words = temp.Split(',');
                if (words[1] == tempSalt)
                {
                    try
                    {
                        // A parse failure leaves point at the 0 set above.
                        point = Int32.Parse(words[0]);
                    }
                    catch (Exception e)
                    {
                        Debug.LogException(e);
                    }

                    if (point < 0 || point > maxPoint)
                    {
                        point = 0;
                    }
                }
            }
        }
        else
        {
            // Without both keys, a zero balance is written so that later loads find them.
            SavePoint();
        }
        Debug.Log("point = " + point);

        // Spending is switched on at start only when there are coins.
        purseEnabled = point > 0;
        enabled = false;
    }

    public void Init()
    {
        scoreController = GameObject.Find("Score Board(Clone)").GetComponent<ScoreController>();
        homeController = GameObject.Find("Game Controller").GetComponent<HomeController>();
    }

    void OnDisable()
    {
        foreach (GUITexture texture in GetComponentsInChildren<GUITexture>())
        {
            texture.enabled = false;
        }

        foreach (GUIText text in GetComponentsInChildren<GUIText>())
        {
            text.enabled = false;
        }
    }

    void Update()
    {
        if (state == UIState.FadeOut)
        {
            // Only the two price indicators fade; when time reaches 1 they are hidden and the fade
            // stops.
            time += fadeSpeed * Time.deltaTime;
            demoTexture.color = Color.Lerp(textureFullColor, textureClearColor, time);
            demoPointText.color = Color.Lerp(textFullColor, textClearColor, time);
            playTexture.color = Color.Lerp(textureFullColor, textureClearColor, time);
            playPointText.color = Color.Lerp(textFullColor, textClearColor, time);
            if (time >= 1f)
            {
                demoTexture.enabled = false;
                demoPointText.enabled = false;
                playTexture.enabled = false;
                playPointText.enabled = false;
                state = UIState.Stop;
            }
        }
    }

    void OnGUI()
    {
        // An invisible button over the purse toggles spending; it can only be switched on with a
        // positive balance, and the home screen is refreshed either way.
        if (GUI.Button(pursePos, string.Empty, buttonStyle))
        {
            if (purseEnabled)
            {
                purseEnabled = false;
                homeController.UpdateScreen();
            }
            else if (balance > 0)
            {
                purseEnabled = true;
                homeController.UpdateScreen();
            }
        }
    }

    public int balance
    {
        get
        {
            return point;
        }
    }

    /// <summary>
    /// 这是单次解锁的价格
    /// </summary>
    public int demoCost
    {
        get
        {
            int cost;
            int episode = LevelController.episode;
            int level = LevelController.level;

            // The discount check is made with the previous episode active: from level 15, episode
            // 0 covers 9 levels, so a mastered count of 9 gives 1 instead of 2. The price itself
            // is still indexed by the original episode.
            LevelController.MoveToLastEpisode();
            if (scoreController.episodeMasterCount ==
                LevelController.episodeTotalLevelCount)
            {
                cost = episodeDemoSpecialCosts[episode];
            }
            else
            {
                cost = episodeDemoCosts[episode];
            }

            // Restores the caller's level, undoing MoveToLastEpisode.
            LevelController.level = level;
            return cost;
        }
    }

    /// <summary>
    /// 这是单次解锁的价格
    /// </summary>
    public int playCost
    {
        get
        {
            int cost;
            int episode = LevelController.episode;
            int level = LevelController.level;

            LevelController.MoveToLastEpisode();
            if (scoreController.episodeMasterCount ==
                LevelController.episodeTotalLevelCount)
            {
                cost = episodePlaySpecialCosts[episode];
            }
            else
            {
                cost = episodePlayCosts[episode];
            }

            // Same restore as in demoCost; playCost has no lasting effect on the active level.
            LevelController.level = level;
            return cost;
        }
    }

    /// <summary>
    /// 判断余额是否足够点一次关卡
    /// </summary>
    public bool CheckEpisodeLock(int episode)
    {
        if (!purseEnabled)
        {
            // A switched-off purse counts as locked whatever the balance.
            return true;
        }

        bool locked;
        int level = LevelController.level;
        // The active level is moved to the episode's first level so that playCost prices that
        // episode, then put back. Example: balance 3 against a normal episode-3 price of 8 is
        // locked.
        LevelController.level = LevelController.episodeLevels[episode];
        locked = balance < playCost;
        LevelController.level = level;
        return locked;
    }

    private void UpdatePurse()
    {
        // The balance is formatted with thousands separators; with the purse off the text is drawn
        // at half alpha.
        pursePointText.text = "x " + balance.ToString("N0");
        pursePointText.enabled = true;

        if (purseEnabled)
        {
            purseOnTexture.enabled = true;
            purseOffTexture.enabled = false;
            pursePointText.color = textFullColor;
        }
        else
        {
            purseOnTexture.enabled = false;
            purseOffTexture.enabled = true;
            pursePointText.color = textHalfColor;
        }
    }

    /// <summary>
    /// 在选择游戏关卡的时候提示需要消耗的代币数量
    /// <remarks>切换active level 时候的消息提示</remarks>
    /// </summary>
    public void Show()
    {
        UpdatePurse();
        enabled = true;

        // The free episode and licensed episodes cost nothing, so no prices are shown.
        if (LevelController.episode == 0 || LevelController.isLicensed)
        {
            demoTexture.enabled = false;
            demoPointText.enabled = false;
            playTexture.enabled = false;
            playPointText.enabled = false;
            state = UIState.Stop;
        }
        else
        {
            demoTexture.enabled = true;
            demoPointText.text = "x " + demoCost;
            demoPointText.enabled = true;
            playTexture.enabled = true;
            playPointText.text = "x " + playCost;
            playPointText.enabled = true;
            time = 0f;
            state = UIState.FadeOut;
        }
    }

    /// <summary>
    /// 判断是否已达充值上限
    /// </summary>
    /// <param name="unit">需要充值的单位数，1~2</param>
    public bool IsRechargeable(int unit)
    {

        // Example: 150 + 100 * 1 = 250 exceeds 200, so one unit cannot be added.
        return point + chargeUnitPoint * unit <= maxPoint;
    }

    private void SavePoint()
    {
        string salt;
        string tempPoint;

        // A new random salt is written on every save, so the stored text changes even when the
        // balance does not.
        salt = UnityEngine.Random.value.ToString();
        tempPoint = point.ToString() + "," + salt;

        // Encrypt
        string encryptPoint;
        encryptPoint = Crypto.Encrypt(tempPoint);
        if (encryptPoint != null)
        {
            PlayerPrefs.SetString(pointKey, encryptPoint);
        }
        // Three other keys receive encrypted random values that the load path never reads.
        encryptPoint = Crypto.Encrypt(UnityEngine.Random.value.ToString());
        if (encryptPoint != null)
        {
            PlayerPrefs.SetString(pointFake1Key, encryptPoint);
        }
        encryptPoint = Crypto.Encrypt(UnityEngine.Random.value.ToString());
        if (encryptPoint != null)
        {
            PlayerPrefs.SetString(pointFake2Key, encryptPoint);
        }
        encryptPoint = Crypto.Encrypt(UnityEngine.Random.value.ToString());
        if (encryptPoint != null)
        {
            PlayerPrefs.SetString(pointFake3Key, encryptPoint);
        }
        encryptPoint = Crypto.Encrypt(salt);
        if (encryptPoint != null)
        {
            PlayerPrefs.SetString(pointSaltKey, encryptPoint);
        }
        // Flushes all keys at once so the balance and its salt are written together.
        PlayerPrefs.Save();
    }

    /// <summary>
    /// 充值入口
    /// </summary>
    public void RechargePoint(int unit)
    {
        // Adds unit * 100 without clamping; IsRechargeable is the separate cap check.
        point = point + chargeUnitPoint * unit;
        SavePoint();
        purseEnabled = true;
        UpdatePurse();
    }

    public void ConsumeDemoPoint()
    {
        // Charges the price for the active level's episode at call time; LevelController.LoadLevel
        // calls this only after CheckEpisodeLock found the balance sufficient.
        point -= demoCost;
        SavePoint();
    }

    public void ConsumePlayPoint()
    {
        point -= playCost;
        SavePoint();
    }
}
