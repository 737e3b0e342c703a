/*
 * Drives every menu screen from one scene-wide instance. Show(int) switches among six panels by
 * index, while a heart counter and a no-ads banner follow the same call. It manages the character
 * gallery too: unlock flags come from ObscuredPrefs, a camera slides sideways to the browsed
 * character, and locked characters unlock by opening a link, watching several rewarded videos or
 * buying no-ads. Selecting a character copies its particle color and sprite setup onto the player.
 * Most reads of game state go through GameManager.instance, so that singleton must exist before
 * Start runs.
 */
using UnityEngine;
using UnityEngine.UI;
using CodeStage.AntiCheat.ObscuredTypes;

public enum UIPanel
{
    MAIN,
    END,
    SETTINGS,
    CHARACTER,
    ENDING
}
public class UIManager : MonoBehaviour {
	public static UIManager instance;

	/// <summary>
	/// Parallel to character_infos and indexed by character number, 0 to 10. Its length also sizes
	/// character_unlockInfo.
	/// </summary>
	private readonly string[] character_names = { "BASIC", "THUMB", "HEART", "CHIRPY", "CAR", "CAT", "DOG", "DONUT", "RED", "GOLD", "FLAME"};
	private readonly string[] character_infos = { "Your basic character. 4x4 pixels.", "Hit the like button on our Facebook page !", "Hearts for all who rates our game :) We love your support !", "Hi, I’m just your average town bird.", "4 wheel drive for hardcore driving !", "MEW. (Are you a cat-person?)", "WOOF ! (Are you a dog-person?)", "Cool colors! Strawberry cream donut rollin’ out !!! No-Ads +Character pack exclusive.", "Get over 300 total tries to unlock.", "Go over 11 lines to unlock.", "You are the torch which lights the undergrounds. This is given to those who beats the game."};

	[Header("Link")]
	public GameObject background;
	public GameObject bottomGradation;
	public GameObject noads;
	public GameObject heart;
	public GameObject objMainPanel;
	public GameObject objEndPanel;
	public GameObject objSettingPanel;
	public GameObject objCharacterPanel;
	public GameObject objCreditsPanel;
	public GameObject objClearPanel;
	public GameObject objLoadingPanel;
	public GameObject objExitPanel;
	public GameObject objTouchTutorialPanel;
	public GameObject objGetHeartPanel;

	[Header("Heart")]
	public Text heart_Text;
	public GameObject heart_Infinity;
	public GameObject heart_GetHeartButton;

	[Header("Main")]
	public Text txtInfo;
	public GameObject main_startButton;
	public GameObject main_NeedHeartButton;

	[Header("End")]
	public GameObject skip_Button;
	public GameObject end_GetHeartButton;
	public GameObject end_TouchToPlayText;
	public GameObject end_StartButton;

	[Header("Settings")]
	public Sprite buttonOn;
	public Sprite buttonOff;
	public Image imageBGM_Button;
	public Image imageSFX_Button;
	public Image imageVibe_Button;

	[Header("Character")]
	public Transform character_Camera;
	public Text character_Name;
	public Text character_Info;
	public Text character_adsCount;
	public Button character_SelectButton;
	public GameObject character_adsImage;
	public GameObject character_lockImage;
	public GameObject character_AdsIcon;
	public GameObject character_select;
	public GameObject character_NoAds;
	public GameObject character_Like;
	public GameObject character_Rate;
	public GameObject[] character_Array;
	public Button character_leftButton;
	public Button character_rightButton;
	/// <summary>
	/// One flag per character name, filled from prefs. It is null until Start allocates it.
	/// </summary>
	public bool[] character_unlockInfo;

	[Header("Clear")]
	public Text clear_txtTries;
	public Text clear_txtSkipped;

	/// <summary>
	/// Character currently browsed in the gallery. It differs from GameManager's chosen character
	/// until Select stores it.
	/// </summary>
	public int currentCharacterNum;


	private void Awake()
	{
		if (instance == null)
		{
			// Only the first instance is kept in the static field; a later one keeps running but
			// is never reached through instance.
			instance = this;
		}
	}

	// Use this for initialization
	void Start () {
		// Must be allocated before GetCharacterUnlockInfo writes into it.
		character_unlockInfo = new bool[character_names.Length];
		GetCharacterUnlockInfo();
		// 광고제거 아니면 크로스프로모션 호출
		if (!IsNoAds()) 
			Percent.CrossPromotion.addShowAdsToQueue();
		Percent.CrossPromotion.showPrivacyWindow(true);
		SetCharacter();
		Show(0);
	}

	public void SetCharacter()
	{
		// Expects child 0 of both the player and the gallery character to hold a ParticleSystem,
		// and child 1 to hold a SpriteRenderer. Color, sprite, local position and scale are copied
		// across.
		ParticleSystem ps = GameManager.instance.playerController.transform.GetChild(0).GetComponent<ParticleSystem>();
		ps.startColor = character_Array[currentCharacterNum].transform.GetChild(0).GetComponent<ParticleSystem>().startColor;
		GameManager.instance.playerController.transform.GetChild(1).GetComponent<SpriteRenderer>().sprite = character_Array[currentCharacterNum].transform.GetChild(1).GetComponent<SpriteRenderer>().sprite;
		GameManager.instance.playerController.transform.GetChild(1).localPosition = character_Array[currentCharacterNum].transform.GetChild(1).localPosition;
		GameManager.instance.playerController.transform.GetChild(1).localScale = character_Array[currentCharacterNum].transform.GetChild(1).localScale;
	}

	public void GetCharacterUnlockInfo()
	{
		for (int i = 0; i < character_names.Length; i++)
		{
			// Only character 0 defaults to unlocked; every other character stays locked until its
			// stored flag is set to true.
			character_unlockInfo[i] = ObscuredPrefs.GetBool(string.Format("CharacterUnlock{0}", i), i == 0);
		}
	}

	public bool IsNoAds()
	{
		return ObscuredPrefs.GetBool("NoAds", false);
	}

	public void Show(UIPanel p)
	{
		switch (p)
		{
			case UIPanel.MAIN:
				Show(0);
				break;
			case UIPanel.END:
				Show(1);
				break;
			case UIPanel.SETTINGS:
				Show(2);
				break;
			case UIPanel.CHARACTER:
				Show(3);
				break;
			case UIPanel.ENDING:
				// ENDING maps to index 5. Index 4 (credits) has no enum value and is reachable
				// only through Show(int).
				Show(5);
				break;
			default:
				break;
		}
	}

	public void SetHeart()
	{
		// Does nothing while the heart bar is hidden, so Show must activate it before calling
		// this.
		if (heart.activeSelf)
		{
			// With no-ads bought, an infinity mark replaces the count and the get-heart button.
			heart_Infinity.SetActive(IsNoAds());
			heart_GetHeartButton.SetActive(!IsNoAds());
			heart_Text.gameObject.SetActive(!IsNoAds());
			heart_Text.text = GameManager.instance.heart.ToString();
		}
	}

	public void Show(int p)
	{
		objGetHeartPanel.SetActive(false);
		// 모든 창을 비활성화 한 후, 특정 창만 활성화
		background.SetActive(true);
		// The banner is hidden after the no-ads purchase and on the clear (5) and character (3)
		// screens. The heart bar shows on indices 0 to 4.
		noads.SetActive(!IsNoAds() && p != 5 && p != 3);
		heart.SetActive(p < 5);
		SetHeart();

		// Each case turns on one of the six panels and turns off the other five. An index outside
		// 0 to 5 leaves the panels as they were, though the banner and heart bar above are already
		// updated.
		switch (p)
		{
		case 0:
			objMainPanel.SetActive(true);
			objEndPanel.SetActive(false);
			objSettingPanel.SetActive(false);
			objCharacterPanel.SetActive(false);
			objCreditsPanel.SetActive(false);
			objClearPanel.SetActive(false);
			SetMainPanel();
			break;
		case 1:
			objMainPanel.SetActive(false);
			objEndPanel.SetActive(true);
			objSettingPanel.SetActive(false);
			objCharacterPanel.SetActive(false);
			objCreditsPanel.SetActive(false);
			objClearPanel.SetActive(false);
			// On these listed line counts the skip button is hidden even when hearts remain.
			bool notSkip = (GameManager.instance.lineDownCount == 10 || GameManager.instance.lineDownCount == 21 || GameManager.instance.lineDownCount == 32 || GameManager.instance.lineDownCount == 43 || GameManager.instance.lineDownCount == 57);
			skip_Button.SetActive(!notSkip && GameManager.instance.heart > 0);
			// With zero hearts, the get-heart button replaces the start button and the
			// touch-to-play text.
			end_GetHeartButton.SetActive(GameManager.instance.heart <= 0);
			end_TouchToPlayText.SetActive(GameManager.instance.heart > 0);
			end_StartButton.SetActive(GameManager.instance.heart > 0);
			break;
		case 2:
			objMainPanel.SetActive(false);
			objEndPanel.SetActive(false);
			objSettingPanel.SetActive(true);
			objCharacterPanel.SetActive(false);
			objCreditsPanel.SetActive(false);
			objClearPanel.SetActive(false);
			SetOptionButton(0, GameManager.instance.isBGMOn);
			SetOptionButton(1, GameManager.instance.isSFXOn);
			SetOptionButton(2, GameManager.instance.isVibeOn);
			break;
		case 3:
			objMainPanel.SetActive(false);
			objEndPanel.SetActive(false);
			objSettingPanel.SetActive(false);
			objCharacterPanel.SetActive(true);
			objCreditsPanel.SetActive(false);
			objClearPanel.SetActive(false);
			SetCharacterPanel();
			break;
		case 4:
			objMainPanel.SetActive(false);
			objEndPanel.SetActive(false);
			objSettingPanel.SetActive(false);
			objCharacterPanel.SetActive(false);
			objCreditsPanel.SetActive(true);
			objClearPanel.SetActive(false);
			break;
		case 5:
			objMainPanel.SetActive(false);
			objEndPanel.SetActive(false);
			objSettingPanel.SetActive(false);
			objCharacterPanel.SetActive(false);
			objCreditsPanel.SetActive(false);
			objClearPanel.SetActive(true);
			SetClearPanel();
			break;
		default:
			break;
		}
	}

	public void Hide()
	{
		// The exit, loading and touch-tutorial panels are not touched here.
		background.SetActive(false);
		noads.SetActive(false);
		heart.SetActive(false);
		objMainPanel.SetActive(false);
		objEndPanel.SetActive(false);
		objSettingPanel.SetActive(false);
		objCharacterPanel.SetActive(false);
		objCreditsPanel.SetActive(false);
		objClearPanel.SetActive(false);
		objGetHeartPanel.SetActive(false);
	}

	public void SetMainPanel()
	{
		// 캐릭터 모양 설정
		Vector3 tempCharacterCameraPos = character_Camera.transform.position;
		currentCharacterNum = GameManager.instance.characterNum;
		// The gallery camera steps 0.3 units per character, so character 4 puts it at x 1.2.
		// Setting it here jumps straight there, and Update then holds it in place.
		tempCharacterCameraPos.x = currentCharacterNum * 0.3f;
		character_Camera.transform.position = tempCharacterCameraPos;
		// 정보 설정
		txtInfo.text = string.Format("LINE: {0}/58\nTOTAL TRIES: {1}", GameManager.instance.lineDownCount + 1, GameManager.instance.tryCount);
		main_startButton.SetActive(GameManager.instance.heart > 0);
		main_NeedHeartButton.SetActive(GameManager.instance.heart <= 0);
	}

	public void SetOptionButton(int num, bool isOn)
	{
		// 0 is BGM, 1 is SFX and 2 is vibration; other numbers are ignored.
		switch (num)
		{
			case 0:
				imageBGM_Button.sprite = isOn ? buttonOn : buttonOff;
				break;
			case 1:
				imageSFX_Button.sprite = isOn ? buttonOn : buttonOff;
				break;
			case 2:
				imageVibe_Button.sprite = isOn ? buttonOn : buttonOff;
				break;
			default:
				break;
		}
	}

	public void SetCharacterPanel()
	{
		// 캐릭터 모양 설정
		Vector3 tempCharacterCameraPos = character_Camera.transform.position;
		// Opening the panel resets browsing to the character in use.
		currentCharacterNum = GameManager.instance.characterNum;

		tempCharacterCameraPos.x = currentCharacterNum * 0.3f;
		character_Camera.transform.position = tempCharacterCameraPos;
		character_leftButton.gameObject.SetActive(currentCharacterNum > 0);
		character_rightButton.gameObject.SetActive(currentCharacterNum < character_Array.Length - 1);
		// The no-ads badge marks characters 3 to 7 while the purchase has not been made.
		character_NoAds.SetActive(!IsNoAds() && currentCharacterNum > 2 && currentCharacterNum < 8);
		// Unlock flags are reloaded from prefs before the info is drawn, which picks up unlocks
		// stored since Start.
		GetCharacterUnlockInfo();
		SetCharacterInfo();
	}
	
	public void Click_CharacterLeftButton()
	{
		// 좌로
		currentCharacterNum = Mathf.Clamp(-- currentCharacterNum, 0, character_Array.Length - 1);
		character_leftButton.gameObject.SetActive(currentCharacterNum > 0);
		character_rightButton.gameObject.SetActive(currentCharacterNum < character_Array.Length - 1);
		character_NoAds.SetActive(!IsNoAds() && currentCharacterNum > 2 && currentCharacterNum < 8);
		SetCharacterInfo();
	}

	public void Click_CharacterRightButton()
	{
		// 우로
		currentCharacterNum = Mathf.Clamp(++ currentCharacterNum, 0, character_Array.Length - 1);
		character_leftButton.gameObject.SetActive(currentCharacterNum > 0);
		character_rightButton.gameObject.SetActive(currentCharacterNum < character_Array.Length - 1);
		character_NoAds.SetActive(!IsNoAds() && currentCharacterNum > 2 && currentCharacterNum < 8);
		SetCharacterInfo();
	}

	public void Click_CharacterSelectButton()
	{
		// 해금했으면 선택
		if (character_unlockInfo[currentCharacterNum])
		{
			ParticleSystem ps = GameManager.instance.playerController.transform.GetChild(0).GetComponent<ParticleSystem>();
			ps.startColor = character_Array[currentCharacterNum].transform.GetChild(0).GetComponent<ParticleSystem>().startColor;
			GameManager.instance.playerController.transform.GetChild(1).GetComponent<SpriteRenderer>().sprite = character_Array[currentCharacterNum].transform.GetChild(1).GetComponent<SpriteRenderer>().sprite;
			GameManager.instance.playerController.transform.GetChild(1).localPosition = character_Array[currentCharacterNum].transform.GetChild(1).localPosition;
			GameManager.instance.playerController.transform.GetChild(1).localScale = character_Array[currentCharacterNum].transform.GetChild(1).localScale;
			GameManager.instance.characterNum = currentCharacterNum;
			Show(0); // 메인 화면으로
		}
		else
		{
			// 아니면 해금 해주기
			switch (currentCharacterNum)
			{
				case 1:
					// Opening the link is enough to unlock this character, and the flag is saved
					// at once.
					Application.OpenURL(ADManager.Instance.facebookLink);
					ObscuredPrefs.SetBool(string.Format("CharacterUnlock{0}", currentCharacterNum), true);
					GameManager.instance.SaveData();
					character_unlockInfo[currentCharacterNum] = true;
					break;
				case 2:
					// The market: scheme with the app identifier opens the store page for this
					// app.
					Application.OpenURL("market://details?id=" + Application.identifier);
					ObscuredPrefs.SetBool(string.Format("CharacterUnlock{0}", currentCharacterNum), true);
					GameManager.instance.SaveData();
					character_unlockInfo[currentCharacterNum] = true;
					break;
				case 3:
				case 4:
				case 5:
				case 6:
					// 광고 세팅
					ADManager.Instance.ShowRewardedVideo(CharacterAdsCallback);
					// Leaving early skips the refresh and save below, because CharacterAdsCallback
					// does both after the video.
					return; // 광고 후에 할 거라 return
				case 7:
					BuyNoAds();
					break;
				case 8:
				case 9:
				case 10:
				default:
					// Characters 8 to 10 get nothing here, because the code sets no unlock path
					// for them.
					break;
			}
			SetCharacterInfo();
		}
		// Runs on both branches, including when nothing changed.
		GameManager.instance.SaveData();
	}

	public void BuyNoAds()
	{
		// NO ADS 구매 시도
		IapManager.Instance.BuyNoADS();
		// The loading panel is shown here, and this method never hides it.
		objLoadingPanel.SetActive(true);
		// 캐릭터 체크 화면이 켜져있으면 갱신하기, 안켜져있으면 할 필요도 없다.
		if (objCharacterPanel.activeSelf)
			SetCharacterInfo();
	}

	public void CharacterAdsCallback()
	{
		// Ads can mute the music, so it is restored if the stored BGM setting (default on) allows.
		if (ObscuredPrefs.GetBool("BGM", true))
			SoundManager.instance.BGM_Mute(false);
		
		// Ads still needed: stored per character, 5 for characters 5 and 6, 3 for the others. For
		// character 5, the first video reads 5 and stores 4, and the unlock comes on the fifth
		// video.
		int adsCount = ObscuredPrefs.GetInt(string.Format("CharacterAdsCount{0}", currentCharacterNum), (currentCharacterNum == 5 || currentCharacterNum == 6) ? 5 : 3);
		ObscuredPrefs.SetInt(string.Format("CharacterAdsCount{0}", currentCharacterNum), adsCount - 1);
		GameManager.instance.SaveData();
		if (adsCount - 1 <= 0) // 리워드 받아야 해금되게
		{
			character_unlockInfo[currentCharacterNum] = true;
			ObscuredPrefs.SetBool(string.Format("CharacterUnlock{0}", currentCharacterNum), true);
			GameManager.instance.SaveData();
		}
		SetCharacterInfo();
	}

	public void SetCharacterInfo()
	{
		character_Name.text = character_names[currentCharacterNum];
		character_Info.text = character_infos[currentCharacterNum];
		// The cases below override this for characters 1 to 7, which keeps the button pressable
		// while locked.
		character_SelectButton.interactable = character_unlockInfo[currentCharacterNum];
		switch (currentCharacterNum)
		{
			case 0:
				character_adsImage.SetActive(false);
				character_adsCount.gameObject.SetActive(false);
				character_lockImage.SetActive(!character_unlockInfo[currentCharacterNum]);
				character_AdsIcon.SetActive(false);
				character_select.SetActive(character_unlockInfo[currentCharacterNum]);
				character_Like.SetActive(false);
				character_Rate.SetActive(false);
				break;
			case 1:
				character_adsImage.SetActive(false);
				character_adsCount.gameObject.SetActive(false);
				character_lockImage.SetActive(false);
				character_AdsIcon.SetActive(false);
				character_select.SetActive(character_unlockInfo[currentCharacterNum]);
				character_Like.SetActive(!character_unlockInfo[currentCharacterNum]);
				character_Rate.SetActive(false);
				character_SelectButton.interactable = true;
				break;
			case 2:
				character_adsImage.SetActive(false);
				character_adsCount.gameObject.SetActive(false);
				character_lockImage.SetActive(false);
				character_AdsIcon.SetActive(false);
				character_select.SetActive(character_unlockInfo[currentCharacterNum]);
				character_Like.SetActive(false);
				character_Rate.SetActive(!character_unlockInfo[currentCharacterNum]);
				character_SelectButton.interactable = true;
				break;
			case 3:
			case 4:
			case 5:
			case 6:
				character_adsImage.SetActive(!character_unlockInfo[currentCharacterNum]);
				character_adsCount.gameObject.SetActive(!character_unlockInfo[currentCharacterNum]);
				// Shows the ads still needed using the same key and defaults as
				// CharacterAdsCallback, e.g. "x3" before any video.
				character_adsCount.text = string.Format("x{0}", ObscuredPrefs.GetInt(string.Format("CharacterAdsCount{0}", currentCharacterNum), (currentCharacterNum == 5 || currentCharacterNum == 6) ? 5 : 3));
				character_select.SetActive(character_unlockInfo[currentCharacterNum]);
				character_lockImage.SetActive(false);
				character_AdsIcon.SetActive(false);
				character_Like.SetActive(false);
				character_Rate.SetActive(false);
				character_SelectButton.interactable = true;
				break;
			case 7:
				character_adsImage.SetActive(false);
				character_adsCount.gameObject.SetActive(false);
				character_select.SetActive(character_unlockInfo[currentCharacterNum]);
				character_lockImage.SetActive(false);
				character_AdsIcon.SetActive(!character_unlockInfo[currentCharacterNum]);
				character_Like.SetActive(false);
				character_Rate.SetActive(false);
				character_SelectButton.interactable = true;
				break;
			case 8:
			case 9:
			case 10:
				character_adsImage.SetActive(false);
				character_adsCount.gameObject.SetActive(false);
				character_select.SetActive(character_unlockInfo[currentCharacterNum]);
				// 8 to 10 show only a lock while locked, with no way to unlock from this panel.
				character_lockImage.SetActive(!character_unlockInfo[currentCharacterNum]);
				character_AdsIcon.SetActive(false);
				character_Like.SetActive(false);
				character_Rate.SetActive(false);
				break;
			default:
				break;
		}
	}

	public void SetClearPanel()
	{
		clear_txtTries.text = string.Format("TOTAL TRIES: {0}", GameManager.instance.tryCount);
		clear_txtSkipped.text = string.Format("SKIPPED: {0}", GameManager.instance.skippedCount);
	}

	private void Update()
	{
		/* ===== 캐릭터 창 관련 UI ======*/
		Vector3 tempPos = character_Camera.transform.position;
		tempPos.x = currentCharacterNum * 0.3f;
		// Moves a tenth of the remaining gap per frame for each 0.01 s, so about a sixth of it at
		// 60 fps. This gives an eased slide toward the browsed character.
		character_Camera.transform.position = Vector3.Lerp(character_Camera.transform.position, tempPos, Time.deltaTime * 10f);

		// Escape toggles the exit prompt only while the main panel is showing.
		if (Input.GetKeyDown(KeyCode.Escape) && objMainPanel.activeSelf)
			objExitPanel.SetActive(!objExitPanel.activeSelf);
	}

	public void ShowRewardVideoSkipline()
	{
		// The GameManager method runs as the reward once the video has finished.
		ADManager.Instance.ShowRewardedVideo(GameManager.instance.SkipSuccess);
	}

	public void ShowRewardVideoGetHeart()
	{
		ADManager.Instance.ShowRewardedVideo(GameManager.instance.GetHeart);
	}

	public void CharacterPanelClose()
	{
		// Closing without selecting discards the browsed index so the camera slides back to the
		// equipped character.
		currentCharacterNum = GameManager.instance.characterNum;
		Show(0); // 메인 화면으로
	}

	public void Click_ExitButton(bool isOK)
	{
		if (isOK)
		{
			Application.Quit();
		}
		else
		{
			objExitPanel.SetActive(false);
		}
	}

	public void Restore()
	{
		IapManager.Instance.RestorePurchases();
	}

	public void Click_SettingLinkButton(int num)
	{
		// 0 opens Facebook, 1 opens YouTube and 2 opens the store page; other values do nothing.
		switch (num)
		{
			case 0:
				Application.OpenURL(ADManager.Instance.facebookLink);
				break;
			case 1:
				Application.OpenURL(ADManager.Instance.youtubeLink);
				break;
			case 2:
				Application.OpenURL("market://details?id=" + Application.identifier);
				break;
		}
	}
}
