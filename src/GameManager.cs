/*
 * Keeps the player's progress (lines descended, tries, skips, sound and vibration toggles, chosen
 * character, hearts) in ObscuredPrefs: it loads them in Awake and writes them back through
 * SaveData on focus loss and after most state changes. Start moves the checkpoint down past the
 * lines already cleared. GameStart, GameEnd and MoveDown run each attempt: they broadcast
 * LineStart/LineEnd to line objects, fire the start and end events, count tries and hearts, and
 * drive ads and analytics. Clearing the last line plays a bottom-up burst sequence. Reset fades to
 * black and reloads the scene with the counters cleared.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System;
using CodeStage.AntiCheat.ObscuredTypes;
using DG.Tweening;

public class GameManager : MonoBehaviour
{
    /// <summary>
    /// Set by the first instance to run Awake; a later instance leaves it unchanged but still loads
    /// prefs.
    /// </summary>
    public static GameManager instance;

    [Header("Link")]
    public GameObject objStartUI;
    public PlayerController playerController;
    public MapController mapController;
    public Transform checkPoint;
    public Image blindImage;
    public UniShare share;

    public int lineDownCount;
    public int tryCount;
    public int skippedCount;
    public int characterNum;

    private bool isTutorialComplete;

    public bool isBGMOn = true;
    public bool isSFXOn = true;
    public bool isVibeOn = true;

    private readonly float checkPointPositionX = -5.449f;
    private readonly float checkPointPositionY = 10.849f;

    /// <summary>
    /// Spent one per failed attempt unless ads are removed, and never below zero; GetHeart refills
    /// it to 20.
    /// </summary>
    public int heart = 20;


    /// <summary>
    /// UIManager.instance and SoundManager.instance must already be assigned when this runs,
    /// because they are used here without checks.
    /// </summary>
    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        lineDownCount = ObscuredPrefs.GetInt("LineCount", 0);
        tryCount = ObscuredPrefs.GetInt("TryCount", 0);
        skippedCount = ObscuredPrefs.GetInt("SkipCount", 0);

        isBGMOn = ObscuredPrefs.GetBool("BGM", true);
        isSFXOn = ObscuredPrefs.GetBool("SFX", true);
        isVibeOn = ObscuredPrefs.GetBool("Vibe", true);

        characterNum = ObscuredPrefs.GetInt("CurrentCharacter", 0);

        heart = ObscuredPrefs.GetInt("Heart", 20);


        UIManager.instance.currentCharacterNum = characterNum;

        SoundManager.instance.PlayBGM("bgm");
        SoundManager.instance.BGM_Mute(!isBGMOn);

        Application.targetFrameRate = 30;
    }

    // Start is called before the first frame update
    void Start()
    {
        if(lineDownCount > 0)
        {
            Vector3 playerPos = checkPoint.position;

            Line[] lines = instance.mapController.GetComponentsInChildren<Line>();
            for(int i = 1; i <= lineDownCount; i ++)
            {
                playerPos.x = playerController.transform.position.x;
                playerPos.y -= lines[i].height;
            }
            checkPoint.position = playerPos;
        }

        if(!UIManager.instance.IsNoAds())
        {
            if (lineDownCount < 30)
            {
                Invoke("ShowBanner", 1f);
                UIManager.instance.bottomGradation.SetActive(true);
            }
        }
    }

    void ShowBanner()
    {
        ADManager.Instance.ShowBanner();
    }

    /// <summary>
    /// Saving on focus loss keeps progress when the app is backgrounded or closed without passing
    /// through GameEnd.
    /// </summary>
    void OnApplicationFocus(bool focusStatus)
    {
        if(!focusStatus)
        {
            SaveData();
        }
    }

    /// <summary>
    /// Commits to disk only at the final Save call; keys match those read in Awake.
    /// </summary>
    public void SaveData()
    {
        ObscuredPrefs.SetInt("LineCount", lineDownCount);
        ObscuredPrefs.SetInt("TryCount", tryCount);
        ObscuredPrefs.SetInt("SkipCount", skippedCount);

        ObscuredPrefs.SetBool("BGM", isBGMOn);
        ObscuredPrefs.SetBool("SFX", isSFXOn);
        ObscuredPrefs.SetBool("Vibe", isVibeOn);

        ObscuredPrefs.SetInt("CurrentCharacter", characterNum);
        ObscuredPrefs.SetInt("Heart", heart);
        ObscuredPrefs.Save();

        
    }


    public delegate void DelegateGameEvent();
    public event DelegateGameEvent eventGameStart;
    public event DelegateGameEvent eventGameEnd;

    public void GameStart()
    {
        playerController.Initialize(1);
        // Handlers must be subscribed before the first GameStart because the event is invoked
        // without a null check.
        eventGameStart();
        mapController.listLine[lineDownCount].BroadcastMessage("LineStart", SendMessageOptions.DontRequireReceiver);
        // A per-line flag makes the analytics event fire only the first time each line is started,
        // across sessions.
        if(!ObscuredPrefs.GetBool(string.Format("LineStart{0}", lineDownCount), false))
        {
            ObscuredPrefs.SetBool(string.Format("LineStart{0}", lineDownCount), true);
            GoogleAnalyticsV3.getInstance().LogEvent("달성도", "라인", lineDownCount.ToString(), 1);
        }
    }

    public void SkipSuccess()
    {
        // Restores music from the stored setting rather than isBGMOn.
        SoundManager.instance.BGM_Mute(!ObscuredPrefs.GetBool("BGM", true));
        playerController.Initialize(1);
        GameStart();
        playerController.LineSkip();
        UIManager.instance.Hide();
    }
    
    public void GameEnd()
    {
        // Each attempt ends here, so tryCount counts deaths. The CharacterUnlock8 flag is set at
        // 300.
        tryCount++;
        if (!UIManager.instance.IsNoAds())
        {
            heart--;
            if (heart < 0) heart = 0;
        }
        GoogleAnalyticsV3.getInstance().LogEvent("달성도", "시도횟수", tryCount.ToString(), 1);
        if (tryCount >= 300 && !ObscuredPrefs.GetBool("CharacterUnlock8", false))
        {
            ObscuredPrefs.SetBool("CharacterUnlock8", true);
        }

        UIManager.instance.Show(UIPanel.END);
        eventGameEnd();

        // Tested after the decrement, so the interstitial is skipped once the last heart is spent.
        if (!UIManager.instance.IsNoAds() && heart > 0)
        {
            ADManager.Instance.ShowInterstitialAd();
        }

        SaveData();
    }

    public void MoveDown()
    {
        if(lineDownCount + 1 >= mapController.lineCount)
        {
            ObscuredPrefs.SetBool("CharacterUnlock10", true);
            GoogleAnalyticsV3.getInstance().LogEvent("달성도", "클리어", "클리어", 1);
            Ending();
            
            return;
        }
        // LineEnd goes to the old line before the index advances; LineStart below goes to the new
        // one.
        mapController.listLine[lineDownCount].BroadcastMessage("LineEnd", SendMessageOptions.DontRequireReceiver);
        lineDownCount++;

        if(lineDownCount >= 11)
        {
            ObscuredPrefs.SetBool("CharacterUnlock9", true);
        }

        if(lineDownCount > 30 && ADManager.Instance.isShowBanner)
        {
            ADManager.Instance.HideBanner();
            UIManager.instance.bottomGradation.SetActive(false);
        }

        mapController.SetBlindAlpha(lineDownCount);


        Vector3 playerPos = checkPoint.position;
        // Nudges the checkpoint 0.1 toward the centre: a new line at positive x shifts it left,
        // otherwise right.
        playerPos.x = playerController.transform.position.x + ((mapController.listLine[lineDownCount].transform.position.x > 0) ? -0.1f : 0.1f);
        playerPos.y -= mapController.listLine[lineDownCount].height;
        checkPoint.position = playerPos;

        mapController.listLine[lineDownCount].BroadcastMessage("LineStart", SendMessageOptions.DontRequireReceiver);

        // The camera's ortho size is only adjusted while fewer than 11 lines are cleared.
        if(lineDownCount < 11)
        {
            Camera.main.GetComponent<FollowCamera>().SetOrthoSize();
        }

        SaveData();
    }

    /// <summary>
    /// Toggle handlers save immediately and then refresh button index 0, 1 or 2 in the UI. Only the
    /// BGM toggle touches SoundManager here.
    /// </summary>
    public void Click_BGMButton()
    {
        isBGMOn = !isBGMOn;
        SaveData();
        SoundManager.instance.BGM_Mute(!isBGMOn);
        UIManager.instance.SetOptionButton(0, isBGMOn);
    }
    public void Click_SFXButton()
    {
        isSFXOn = !isSFXOn;
        SaveData();
        UIManager.instance.SetOptionButton(1, isSFXOn);
    }
    public void Click_VibeButton()
    {
        isVibeOn = !isVibeOn;
        SaveData();
        UIManager.instance.SetOptionButton(2, isVibeOn);
    }

    public void Ending()
    {
        StartCoroutine(EndingCoroutine());
    }

    public void Share()
    {
        StartCoroutine(ShareCoroutine());
    }


    /// <summary>
    /// Hides the UI before capturing, waits 0.1 s, brings back the END panel, and shares on the
    /// next frame.
    /// </summary>
    IEnumerator ShareCoroutine()
    {
        UIManager.instance.Hide();
        share.TakeScreenshot();
        yield return new WaitForSeconds(0.1f);
        UIManager.instance.Show(UIPanel.END);
        yield return null;
        share.ShareScreenshot();
    }

    IEnumerator EndingCoroutine()
    {
        int count = 0;
        checkPoint.gameObject.SetActive(false);
        playerController.gameObject.SetActive(false);

        while (count <= 57)
        {
            count++;
            Vector3 pos;
            for(int i = 0; i < 3; i ++)
            {
                pos = Vector3.zero;
                pos.x = UnityEngine.Random.Range(-5f, 5f);
                pos.y = UnityEngine.Random.Range(mapController.listLine[58 - count].transform.position.y,
                                                    mapController.listLine[58 - count].transform.position.y +
                                                    mapController.listLine[58 - count].height);

                var effect = PoolManager.instance.ActivateObject("BurstEffect", pos + transform.forward * 0.1f + Vector3.back, null);
                if(effect != null)
                {
                    effect.localRotation = Quaternion.Euler(0, 0, UnityEngine.Random.Range(0f, 360f));
                    float size = UnityEngine.Random.Range(1f, 5f);
                    effect.localScale = new Vector3(size, size, 0);
                }
                mapController.listLine[58 - count].gameObject.SetActive(false);
            }
            
            yield return null;
        }
        // Clears remaining bullets and pauses a second before showing the ending panel.
        PoolManager.instance.DeactivateAllObjects("Bullet");
        yield return new WaitForSeconds(1f);

        UIManager.instance.Show(UIPanel.ENDING);
    }



    public void Reset()
    {
        StartCoroutine(ResetCoroutine());
    }

    /// <summary>
    /// Fades the blind image from transparent to opaque over about one second of accumulated
    /// deltaTime. It waits half a second before wiping progress.
    /// </summary>
    IEnumerator ResetCoroutine()
    {
        Color c = blindImage.color;

        float t = 0;
        while(t < 1f)
        {
            t += Time.deltaTime;
            c.a = Mathf.Lerp(0f, 1f, t);
            blindImage.color = c;
            yield return null;
        }
        yield return new WaitForSeconds(0.5f);
        // Only the run counters are cleared. Options, character, hearts, unlock flags and per-line
        // analytics flags stay in prefs.
        lineDownCount = 0;
        tryCount = 0;
        skippedCount = 0;

        SaveData();

        SceneManager.LoadScene("Scene");
    }

    /// <summary>
    /// Unlike Reset, this deletes every stored pref, including unlocks and settings, before
    /// reloading.
    /// </summary>
    public void Debug_ResetGame()
    {
        ObscuredPrefs.DeleteAll();

        SceneManager.LoadScene("Scene");
    }

    public void GetHeart()
    {
        heart = 20;
        SaveData();
        UIManager.instance.Show(UIPanel.MAIN);
    }
}
