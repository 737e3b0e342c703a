/*
 * Drives the game end to end through its singletons. Each test wipes ObscuredPrefs, seeds saved
 * values, reloads with Host.Load, then feeds action strings such as "wait 1", "touch hole" or
 * "UIManager.Show 2" to Host.Run and checks both printed text and object state. Manager instances,
 * prefs and Console.Out are global, which is why test parallelization is turned off for the
 * assembly. Launch must come before Play, and a reload can replace the managers, so the helper
 * properties look them up again on every access.
 */
using System;
using System.IO;
using System.Linq;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test loads the example's scene from the saved data it sets, then plays as the host does.
public class GameTests
{
	/// <summary>
	/// Reads GameManager.instance afresh on each use, so after Reset or Host.Load it returns the
	/// new manager (the Reset test asserts the instance changed).
	/// </summary>
	static GameManager game => GameManager.instance;
	static UIManager ui => UIManager.instance;
	/// <summary>
	/// Resolves to the line at lineDownCount, so the same expression names the next line once a
	/// clear or skip advances the count.
	/// </summary>
	static Line line => game.mapController.listLine[game.lineDownCount];

	static void Launch(Action saved = null)
	{
		// Wiping first keeps prefs from leaking between tests. Seeding runs after the wipe and
		// before the load so that Load reads the seeded values; a null seeder loads with defaults.
		ObscuredPrefs.DeleteAll();
		saved?.Invoke();
		Host.Load();
	}

	// Plays the actions and returns what they printed.
	static string Play(params string[] actions)
	{
		StringWriter output = new StringWriter();
		TextWriter console = Console.Out;
		// Output is captured only while these actions run. The finally block restores the console
		// even if an action throws.
		Console.SetOut(output);
		try
		{
			foreach (string action in actions)
			{
				Host.Run(action);
			}
		}
		finally
		{
			Console.SetOut(console);
		}
		// Returns everything printed by the actions, so tests can match log phrases such as
		// "banner shown", "interstitial" or "open url:".
		return output.ToString();
	}

	static SpriteRenderer Sprite(Component look)
	{
		// Takes the SpriteRenderer on child index 1, which lets a character preview and the player
		// be compared by sprite.
		return look.transform.GetChild(1).GetComponent<SpriteRenderer>();
	}

	[Fact]
	public void Launch_RestoresSavedProgress()
	{
		Launch(() => { ObscuredPrefs.SetInt("LineCount", 5); ObscuredPrefs.SetInt("TryCount", 7); });
		Assert.Equal("LINE: 6/58\nTOTAL TRIES: 7", ui.txtInfo.text);
		Assert.All(game.mapController.listLine.Take(6), l => Assert.Equal(0f, l.blind.color.a));
		Assert.Equal(0.8f, game.mapController.listLine[6].blind.color.a);
		Assert.Equal(10.849f - game.mapController.listLine.Skip(1).Take(5).Sum(l => l.height), game.checkPoint.position.y, 3);
		Assert.Equal("bgm", SoundManager.instance.bgmSource.clip.name);
		Assert.False(SoundManager.instance.bgmSource.mute);
		Assert.Contains("banner shown", Play("wait 1"));
		Assert.True(ui.bottomGradation.activeSelf);
	}

	[Fact]
	public void Launch_ShowsNoBannerWithNoAdsOrFromLine30()
	{
		Launch(() => ObscuredPrefs.SetBool("NoAds", true));
		Assert.DoesNotContain("banner", Play("wait 1.5"));
		Launch(() => ObscuredPrefs.SetInt("LineCount", 30));
		Assert.DoesNotContain("banner", Play("wait 1.5"));
		Assert.False(ui.bottomGradation.activeSelf);
	}

	[Fact]
	public void GameStart_ArmsOnlyTheCurrentLine()
	{
		Launch();
		// Touching an obstacle before GameStart does not count as a try.
		Play("touch obstacle");
		Assert.Equal(0, game.tryCount);
		// Moving the player off the checkpoint makes the snap back on GameStart observable.
		game.playerController.transform.position = Vector3.zero;
		Assert.Contains("라인 / 0", Play("GameManager.GameStart"));
		Assert.Equal(game.checkPoint.position, game.playerController.transform.position);
		Assert.All(line.GetComponentsInChildren<Obstacle>(), o => Assert.True(o.col.enabled));
		Assert.All(game.mapController.listLine[1].GetComponentsInChildren<Obstacle>(), o => Assert.False(o.col.enabled));
		// A second GameStart prints no line log.
		Assert.DoesNotContain("라인", Play("GameManager.GameStart"));
	}

	[Fact]
	public void Die_EndsTheTryAndFreezesMovers()
	{
		Launch();
		Play("GameManager.GameStart", "wait 1");
		MovePingPong mover = line.GetComponentInChildren<MovePingPong>();
		// With default prefs, the first death prints "interstitial".
		Assert.Contains("interstitial", Play("touch obstacle"));
		Vector3 frozen = mover.transform.position;
		// A touch after dying does not count again: tryCount stays 1, hearts drop once from 20 to
		// 19, and the mover stays where it froze.
		Play("wait 1", "touch obstacle");
		Assert.Equal(frozen, mover.transform.position);
		Assert.Equal(1, game.tryCount);
		Assert.Equal(19, game.heart);
		Assert.True(ui.objEndPanel.activeSelf);
		Assert.True(ui.skip_Button.activeSelf && ui.end_StartButton.activeSelf);
		Assert.False(ui.end_GetHeartButton.activeSelf);
	}

	[Fact]
	public void Die_SpendsHeartsDownToZeroOnlyWithAds_AndUnlocksRedAt300()
	{
		// Starting with 1 heart and 299 tries, the first death shows no interstitial. Over these
		// two deaths hearts reach 0 and stay there, and tryCount passes 300, unlocking character
		// 8.
		Launch(() => { ObscuredPrefs.SetInt("Heart", 1); ObscuredPrefs.SetInt("TryCount", 299); });
		Assert.DoesNotContain("interstitial", Play("GameManager.GameStart", "touch obstacle"));
		Play("GameManager.GameStart", "touch obstacle");
		Assert.Equal(0, game.heart);
		Assert.True(ui.end_GetHeartButton.activeSelf);
		// At zero hearts, only the get-heart button remains on the end panel.
		Assert.False(ui.skip_Button.activeSelf || ui.end_StartButton.activeSelf || ui.end_TouchToPlayText.activeSelf);
		Assert.True(ObscuredPrefs.GetBool("CharacterUnlock8", false));
		// With NoAds set, a death spends no heart, and 6 tries unlocks nothing.
		Launch(() => { ObscuredPrefs.SetBool("NoAds", true); ObscuredPrefs.SetInt("TryCount", 5); });
		Assert.DoesNotContain("interstitial", Play("GameManager.GameStart", "touch obstacle"));
		Assert.Equal(20, game.heart);
		Assert.False(ObscuredPrefs.GetBool("CharacterUnlock8", false));
	}

	[Fact]
	public void ClearLine_ArmsAndRevealsTheNextLine()
	{
		Launch();
		Play("GameManager.GameStart");
		Obstacle[] cleared = line.GetComponentsInChildren<Obstacle>();
		Vector3 checkpoint = game.checkPoint.position;
		Play("touch hole");
		Assert.Equal(1, game.lineDownCount);
		Assert.Equal(0f, line.blind.color.a);
		game.mapController.listLine[0].gameObject.SetActive(false);
		game.mapController.listLine[0].gameObject.SetActive(true);
		Assert.All(cleared, o => Assert.False(o.col.enabled));
		Assert.All(line.GetComponentsInChildren<Obstacle>(), o => Assert.True(o.col.enabled));
		// The checkpoint drops by the new line's height and sits 0.1 left of the player. The
		// camera takes the size stored for line index 1.
		Assert.Equal(checkpoint.y - line.height, game.checkPoint.position.y, 3);
		Assert.Equal(game.playerController.transform.position.x - 0.1f, game.checkPoint.position.x, 3);
		Assert.Equal(Camera.main.GetComponent<FollowCamera>().orthoSizes[1], Camera.main.orthographicSize);
		Assert.Equal(1, ObscuredPrefs.GetInt("LineCount", 0));
	}

	[Fact]
	public void ClearLine_UnlocksGoldAt11_AndHidesTheBannerPast30()
	{
		// Clearing from a saved 10 reaches 11 and unlocks character 9.
		Launch(() => ObscuredPrefs.SetInt("LineCount", 10));
		Play("GameManager.GameStart", "touch hole");
		Assert.True(ObscuredPrefs.GetBool("CharacterUnlock9", false));
		Launch(() => ObscuredPrefs.SetInt("LineCount", 29));
		Play("wait 1", "GameManager.GameStart");
		// From 29, the clear that reaches 30 prints no "banner hidden"; the next clear, reaching
		// 31, does.
		Assert.DoesNotContain("banner hidden", Play("touch hole"));
		Assert.Contains("banner hidden", Play("touch hole"));
		Assert.False(ui.bottomGradation.activeSelf);
	}

	[Fact]
	public void Ending_UnlocksFlameAndShowsTheClearPanel()
	{
		Launch(() => { ObscuredPrefs.SetInt("LineCount", 56); ObscuredPrefs.SetInt("TryCount", 3); ObscuredPrefs.SetInt("SkipCount", 2); });
		// From 56, two clears finish all 58 lines. After 4 seconds the map and player are off and
		// the clear panel shows the seeded tries (no deaths added) and skips.
		Play("GameManager.GameStart", "touch hole", "touch hole", "wait 4");
		Assert.True(ObscuredPrefs.GetBool("CharacterUnlock10", false));
		Assert.False(game.playerController.gameObject.activeSelf || game.checkPoint.gameObject.activeSelf);
		Assert.All(game.mapController.listLine, l => Assert.False(l.gameObject.activeSelf));
		Assert.True(ui.objClearPanel.activeSelf);
		Assert.Equal("TOTAL TRIES: 3", ui.clear_txtTries.text);
		Assert.Equal("SKIPPED: 2", ui.clear_txtSkipped.text);
	}

	[Fact]
	public void SkipLine_ForAVideoMovesDownAndCountsTheSkip()
	{
		Launch();
		Play("GameManager.GameStart", "touch obstacle");
		// Muting beforehand makes the skip's unmute observable.
		SoundManager.instance.BGM_Mute(true);
		Play("UIManager.ShowRewardVideoSkipline");
		Assert.Equal(1, game.skippedCount);
		Assert.Equal(1, game.lineDownCount);
		Assert.False(ui.background.activeSelf || ui.objEndPanel.activeSelf);
		Assert.False(SoundManager.instance.bgmSource.mute);
		Assert.Equal(game.checkPoint.position, game.playerController.transform.position);
		Assert.Equal(1, ObscuredPrefs.GetInt("SkipCount", 0));
	}

	[Fact]
	public void SkipButton_HiddenOnGateLinesAndWithoutHearts()
	{
		Launch();
		foreach (int lineIndex in new[] { 9, 10, 21, 32, 43, 57 })
		{
			game.lineDownCount = lineIndex;
			ui.Show(1);
			// Of these indices only 9 shows the skip button; 10, 21, 32, 43 and 57 hide it.
			Assert.Equal(lineIndex == 9, ui.skip_Button.activeSelf);
		}
		game.lineDownCount = 9;
		game.heart = 0;
		ui.Show(1);
		Assert.False(ui.skip_Button.activeSelf);
	}

	[Fact]
	public void GetHeart_ForAVideoRefillsTwenty()
	{
		Launch(() => ObscuredPrefs.SetInt("Heart", 0));
		// At zero hearts the main panel offers the need-heart button; the video refills hearts to
		// 20.
		Assert.True(ui.main_NeedHeartButton.activeSelf);
		Play("UIManager.ShowRewardVideoGetHeart");
		Assert.Equal(20, game.heart);
		Assert.True(ui.objMainPanel.activeSelf && ui.main_startButton.activeSelf);
	}

	[Fact]
	public void Settings_TogglesAreShownAndKept()
	{
		Launch();
		// Show 2 opens the settings panel, and all three toggles are switched off.
		Play("UIManager.Show 2", "GameManager.Click_BGMButton", "GameManager.Click_SFXButton", "GameManager.Click_VibeButton");
		Assert.True(SoundManager.instance.bgmSource.mute);
		Assert.All(new[] { ui.imageBGM_Button, ui.imageSFX_Button, ui.imageVibe_Button }, i => Assert.Same(ui.buttonOff, i.sprite));
		// Reloading without wiping prefs proves the toggles were saved.
		Host.Load();
		Assert.True(SoundManager.instance.bgmSource.mute);
		Assert.False(game.isSFXOn || game.isVibeOn);
		Play("GameManager.Click_BGMButton");
		Assert.False(SoundManager.instance.bgmSource.mute);
		Assert.Same(ui.buttonOn, ui.imageBGM_Button.sprite);
	}

	[Fact]
	public void Links_OpenTheirPages()
	{
		Launch();
		// Arguments 0, 1 and 2 each open a different page, each printed with the "open url:"
		// prefix.
		string output = Play("UIManager.Click_SettingLinkButton 0", "UIManager.Click_SettingLinkButton 1", "UIManager.Click_SettingLinkButton 2");
		Assert.Contains("open url: " + ADManager.Instance.facebookLink, output);
		Assert.Contains("open url: " + ADManager.Instance.youtubeLink, output);
		Assert.Contains("open url: market://details?id=" + Application.identifier, output);
	}

	[Fact]
	public void Characters_BrowseWithinBoundsAndSelect()
	{
		Launch(() => ObscuredPrefs.SetBool("CharacterUnlock9", true));
		// Pressing left at character 0 clamps there and hides the left button.
		Play("UIManager.Show 3", "UIManager.Click_CharacterLeftButton");
		Assert.Equal(0, ui.currentCharacterNum);
		Assert.False(ui.character_leftButton.gameObject.activeSelf);
		// Twelve right presses stop at the last index, 10, and hide the right button.
		Play(Enumerable.Repeat("UIManager.Click_CharacterRightButton", 12).ToArray());
		Assert.Equal(10, ui.currentCharacterNum);
		Assert.False(ui.character_rightButton.gameObject.activeSelf);
		// Selecting character 9 works because its unlock was seeded.
		Play("UIManager.Click_CharacterLeftButton", "UIManager.Click_CharacterSelectButton");
		Assert.Equal(9, game.characterNum);
		Assert.True(ui.objMainPanel.activeSelf);
		Host.Load();
		// After a reload, the player carries character 9's sprite and particle start color.
		Assert.Same(Sprite(ui.character_Array[9].transform).sprite, Sprite(game.playerController).sprite);
		Assert.Equal(ui.character_Array[9].transform.GetChild(0).GetComponent<ParticleSystem>().startColor, game.playerController.transform.GetChild(0).GetComponent<ParticleSystem>().startColor);
		// Closing the panel after browsing to 8 puts the view back on the selected 9.
		Play("UIManager.Show 3", "UIManager.Click_CharacterLeftButton", "UIManager.CharacterPanelClose");
		Assert.Equal(9, ui.currentCharacterNum);
		Assert.True(ui.objMainPanel.activeSelf);
	}

	[Fact]
	public void Characters_UnlockByLinksVideosAndGoalsOnly()
	{
		Launch();
		// Selecting characters 1 and 2 unlocks them outright.
		Play("UIManager.Show 3", "UIManager.Click_CharacterRightButton", "UIManager.Click_CharacterSelectButton", "UIManager.Click_CharacterRightButton", "UIManager.Click_CharacterSelectButton", "UIManager.Click_CharacterRightButton");
		Assert.True(ui.character_unlockInfo[1] && ui.character_unlockInfo[2]);
		// Character 3's badge counts down x3, x2, x1, one per select, and the third select unlocks
		// it.
		foreach (string badge in new[] { "x3", "x2", "x1" })
		{
			Assert.False(ui.character_unlockInfo[3]);
			Assert.Equal(badge, ui.character_adsCount.text);
			Play("UIManager.Click_CharacterSelectButton");
		}
		Assert.True(ui.character_unlockInfo[3]);
		Play("UIManager.Click_CharacterRightButton", "UIManager.Click_CharacterRightButton");
		// Character 5 needs five selects: after four the badge still reads x1.
		Play(Enumerable.Repeat("UIManager.Click_CharacterSelectButton", 4).ToArray());
		Assert.Equal("x1", ui.character_adsCount.text);
		Play("UIManager.Click_CharacterSelectButton");
		Assert.True(ui.character_unlockInfo[5]);
		Play("UIManager.Click_CharacterRightButton", "UIManager.Click_CharacterRightButton", "UIManager.Click_CharacterSelectButton", "wait 1", "UIManager.Click_CharacterRightButton", "UIManager.Click_CharacterSelectButton");
		// Selecting 7 or 8 does not unlock them and does not set NoAds; the select button ends up
		// non-interactable.
		Assert.False(ui.character_unlockInfo[7] || ui.character_unlockInfo[8] || ui.IsNoAds());
		Assert.False(ui.character_SelectButton.interactable);
	}

	[Fact]
	public void Store_AnswersUnpaid()
	{
		Launch();
		// A purchase shows the loading panel. Restore plus a wait hides it, while NoAds stays
		// false and the noads button stays visible.
		Play("UIManager.BuyNoAds");
		Assert.True(ui.objLoadingPanel.activeSelf);
		Play("UIManager.Restore", "wait 1");
		Assert.False(ui.objLoadingPanel.activeSelf);
		Assert.False(ui.IsNoAds());
		Assert.True(ui.noads.activeSelf);
	}

	[Fact]
	public void Share_HidesTheUiForTheScreenshot()
	{
		Launch();
		Play("GameManager.GameStart", "touch obstacle");
		// The end panel is hidden while the screenshot is taken and returns half a second later,
		// when it is shared.
		Assert.Contains("screenshot taken", Play("GameManager.Share"));
		Assert.False(ui.objEndPanel.activeSelf);
		Assert.Contains("screenshot shared", Play("wait 0.5"));
		Assert.True(ui.objEndPanel.activeSelf);
	}

	[Fact]
	public void Reset_ClearsProgressAndKeepsTheRest()
	{
		Launch(() => { ObscuredPrefs.SetInt("LineCount", 5); ObscuredPrefs.SetInt("TryCount", 7); ObscuredPrefs.SetInt("SkipCount", 2); ObscuredPrefs.SetInt("Heart", 3); ObscuredPrefs.SetBool("BGM", false); ObscuredPrefs.SetBool("CharacterUnlock9", true); });
		GameManager before = game;
		// After 1 s the old manager's blind is opaque; after another second a new manager exists.
		Play("GameManager.Reset", "wait 1");
		Assert.Equal(1f, before.blindImage.color.a);
		Play("wait 1");
		Assert.NotSame(before, game);
		// Reset zeroes line, tries and skips but keeps hearts (3), the BGM setting and unlocks.
		// Debug_ResetGame restores every default, including hearts (20), BGM on, and a locked
		// character 9.
		Assert.Equal((0, 0, 0, 3), (game.lineDownCount, game.tryCount, game.skippedCount, game.heart));
		Assert.False(game.isBGMOn);
		Assert.True(ui.character_unlockInfo[9]);
		Play("GameManager.Debug_ResetGame");
		Assert.Equal((0, 20, true), (game.lineDownCount, game.heart, game.isBGMOn));
		Assert.False(ui.character_unlockInfo[9]);
	}

	[Fact]
	public void FocusLost_SavesProgress()
	{
		Launch();
		game.heart = 7;
		// Gaining focus saves nothing, so the default 20 comes back. Losing focus writes the 7
		// hearts.
		Play("focus true");
		Assert.Equal(20, ObscuredPrefs.GetInt("Heart", 20));
		Play("focus false");
		Assert.Equal(7, ObscuredPrefs.GetInt("Heart", 20));
	}

	[Fact]
	public void ExitDialog_TogglesOnTheMainPanelOnly()
	{
		Launch();
		// Escape toggles the exit panel only on the main panel, so on settings it does nothing.
		Play("key Escape");
		Assert.True(ui.objExitPanel.activeSelf);
		Play("key Escape", "UIManager.Show 2", "key Escape");
		Assert.False(ui.objExitPanel.activeSelf);
		// Click_ExitButton false closes the dialog and true prints "quit".
		Play("UIManager.Show 0", "key Escape", "UIManager.Click_ExitButton false");
		Assert.False(ui.objExitPanel.activeSelf);
		Assert.Contains("quit", Play("UIManager.Click_ExitButton true"));
	}

	[Fact]
	public void Panels_ShowOneAtATime()
	{
		Launch();
		// The array order matches Show's index argument.
		GameObject[] panels = { ui.objMainPanel, ui.objEndPanel, ui.objSettingPanel, ui.objCharacterPanel, ui.objCreditsPanel, ui.objClearPanel };
		for (int p = 0; p < panels.Length; p++)
		{
			Play("UIManager.Show " + p);
			Assert.Equal(p, Array.FindIndex(panels, o => o.activeSelf));
			Assert.Single(panels, o => o.activeSelf);
			// Hearts are shown for indices below 5. The noads button is hidden on the character
			// panel (3) and the clear panel (5).
			Assert.Equal(p < 5, ui.heart.activeSelf);
			Assert.Equal(p != 3 && p != 5, ui.noads.activeSelf);
		}
		// Show also accepts the panel name; END opens the same panel as index 1.
		Play("UIManager.Show END");
		Assert.True(ui.objEndPanel.activeSelf);
		Play("UIManager.Hide");
		Assert.DoesNotContain(panels, o => o.activeSelf);
		Launch(() => ObscuredPrefs.SetBool("NoAds", true));
		// With NoAds, the heart count is replaced by the infinity mark and the noads button
		// disappears.
		Assert.False(ui.noads.activeSelf || ui.heart_Text.gameObject.activeSelf);
		Assert.True(ui.heart_Infinity.activeSelf);
	}

	[Fact]
	public void Movers_PingPongWithinDistance_GatedOnesOnlyOnTheirLine()
	{
		Launch();
		Play("GameManager.GameStart", "wait 1");
		// Movers begin where their line puts them.
		foreach (MovePingPong mover in game.mapController.GetComponentsInChildren<MovePingPong>())
		{
			Vector3 offset = mover.transform.position - mover.transform.parent.position;
			float moved = mover.axis == PingPongAxis.X ? offset.x : offset.y;
			// A mover's offset along its axis from its parent stays within 0 to distance, with a
			// 1e-4 tolerance.
			Assert.InRange(moved, -1e-4f, mover.distance + 1e-4f);
			// This is an equality check. Gated movers off the current line sit exactly at offset
			// 0, and every other mover must have left 0 after one second.
			Assert.Equal(mover.isMoveOnlyLinePlaying && mover.transform.parent != line.transform, moved == 0f);
		}
		MovePingPong x = line.GetComponentInChildren<MovePingPong>();
		Assert.Same(x.lightSpike, x.GetComponent<SpriteRenderer>().sprite);
		// The underline is scaled to distance × 3.55; for example, a distance of 2 gives 7.1.
		Assert.Contains(line.GetComponentsInChildren<SpriteRenderer>(), s => s.gameObject.name == x.underLine.name && s.transform.localScale.x == x.distance * 3.55f);
	}

	[Fact]
	public void Pool_ReturnsNullWhenSpent()
	{
		Launch();
		for (int i = 0; i < PoolManager.instance.count; i++)
		{
			// Exactly count activations succeed, the next returns null, and DeactivateAllObjects
			// frees the pool again.
			Assert.NotNull(PoolManager.instance.ActivateObject("BurstEffect", Vector3.zero, null));
		}
		Assert.Null(PoolManager.instance.ActivateObject("BurstEffect", Vector3.zero, null));
		PoolManager.instance.DeactivateAllObjects("BurstEffect");
		Assert.NotNull(PoolManager.instance.ActivateObject("BurstEffect", Vector3.zero, null));
	}

	[Fact]
	public void MakeMap_StacksLinesFromPrefabsInTurn()
	{
		Launch();
		Play("MapController.MakeMap");
		// MakeMap appends lineCount lines after the scene's own Scene.lineCount lines.
		Line[] made = game.mapController.listLine.Skip(Scene.lineCount).ToArray();
		Assert.Equal(game.mapController.lineCount, made.Length);
		float y = 10.82f;
		for (int i = 0; i < made.Length; i++)
		{
			// Lines alternate prefLine 0 and 1, at x -0.2 and 0.2. Each line starts where the one
			// above ended: if the first is 1.5 tall, the second sits at y 9.32.
			Assert.Equal(game.mapController.prefLine[i % 2].name, made[i].gameObject.name);
			Assert.Equal(i % 2 == 0 ? -0.2f : 0.2f, made[i].transform.position.x, 3);
			Assert.Equal(y, made[i].transform.position.y, 3);
			y -= made[i].height;
		}
	}
}
