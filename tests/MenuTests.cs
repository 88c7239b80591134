/*
 * Checks the main menu and the loading screen. Each test gets a fresh host and covers one area:
 * saved prefs read at start, sound and its cap on sources, help panels, scene changes, saving on
 * pause and quit, language choice and clearing data. Restart builds a new host over the same data
 * folder and prefs, so it behaves like a relaunch.
 */
using System.Globalization;
using UnityEngine;
using Xunit;

/// <summary>Jobs 1-9: the main menu and the loading screen.</summary>
public class MenuTests : GameTest
{
	[Fact]
	public void OpenReadsSoundAndClearedLevels()
	{
		// Sound starts on and the data folder exists. Saving sound off and a cleared level before
		// Restart shows both are read back.
		Assert.Equal("music", Sprite("Button_sound"));
		Assert.True(Directory.Exists(Path.Combine(dir, "data")));
		app.playerSaveData("sound", false);
		app.playerSaveData("winlevels", "<9>");
		Restart();
		Assert.Equal("music2", Sprite("Button_sound"));
		Assert.Equal("<9>", app.winLevels);
	}

	[Fact]
	public void SoundToggleSavesAndSilencesEveryClip()
	{
		Run("click Button_sound");
		Assert.Equal("music2", Sprite("Button_sound"));
		Assert.False(app.playerLoadData("sound", true));
		// With sound off, the design screen has no active AudioSource, and the gui's own source is
		// still silent 12 seconds later.
		app.loadScene("scene_design");
		Run("wait 0.5");
		Assert.Empty(All<AudioSource>());
		Run("wait 12");
		Assert.False(Find("gui").GetComponent<AudioSource>().isPlaying);
		// Turning sound back on from the main menu saves true.
		Run("click Button_menu", "click Button_back", "click Button_sound");
		Assert.Equal("music", Sprite("Button_sound"));
		Assert.True(app.playerLoadData("sound", false));
	}

	[Fact]
	public void SoundCapsAtEighteenSources()
	{
		Run("load 1", "wait 0.1");
		// 25 sounds at once leave 18 sources. PlayClipAtPoint destroys each one-shot object after
		// its clip's length, so 0.3 seconds later only one remains.
		for (int i = 0; i < 25; i++) script_sound.me.playSoundCubeDown();
		Assert.Equal(18, All<AudioSource>().Length);
		Run("wait 0.3");
		Assert.Single(All<AudioSource>());
	}

	[Fact]
	public void HelpShowsAndHides()
	{
		Run("click Button_help");
		Assert.NotNull(Find("Layout_help"));
		Run("click Button_help_back");
		Assert.Null(Find("Layout_help"));
	}

	[Fact]
	public void ScreensOpenAndReturn()
	{
		Run("click Button_design");
		Assert.Equal(1, Engine.loadedLevel);
		Run("click Button_menu", "click Button_back");
		Assert.Equal(0, Engine.loadedLevel);
		Run("click Button_levels");
		Assert.Equal(2, Engine.loadedLevel);
		Run("click Button_grid_back");
		Assert.Equal(0, Engine.loadedLevel);
	}

	[Fact]
	public void QuitAndPauseSave()
	{
		app.isSound = false;
		// A pause at once saves nothing, and a pause after 3 seconds stores sound off. Quitting
		// writes the prefs file with sound back on.
		Run("pause");
		Assert.False(PlayerPrefs.HasKey("sound"));
		Run("wait 3", "pause");
		Assert.False(app.playerLoadData("sound", true));
		app.isSound = true;
		Run("click Button_quitgame");
		Assert.True(host.Ended);
		Assert.Contains("true", File.ReadAllText(Path.Combine(dir, "PlayerPrefs.json")));
	}

	[Fact]
	public void NewVersionHelpShowsOncePerVersion()
	{
		Assert.Equal("1 / 2", Find("Label_page").GetComponent<UILabel>().text);
		Assert.Equal(Localization.Get("newv_help_0"), Find("Label_note").GetComponent<UILabel>().text);
		Assert.NotEqual("newv_help_0", Localization.Get("newv_help_0"));
		// The help has two pages, then the panel closes for good. A stored older version, 0.9, or
		// the clear command makes it show again on the next start.
		Run("click Button_newv_next");
		Assert.Equal("2 / 2", Find("Label_page").GetComponent<UILabel>().text);
		Run("click Button_newv_next");
		Assert.Null(Find("Panel_newv_help"));
		Restart();
		Assert.Null(Find("Panel_newv_help"));
		PlayerPrefs.SetString("new_ver_help", "0.9");
		Restart();
		Assert.NotNull(Find("Panel_newv_help"));
		Restart();
		Run("menu Panel_newv_help clear newv help");
		Restart();
		Assert.NotNull(Find("Panel_newv_help"));
	}

	[Fact]
	public void LanguageFollowsTheSystemOnDesktopAndAndroid()
	{
		Assert.Equal("en", Localization.language);
		// With prefs cleared, a zh-CN culture picks Chinese. On Android the culture reaches the
		// scripts through AndroidJavaObject's locale call: French falls back to English and zh-TW
		// still gives Chinese.
		CultureInfo.CurrentUICulture = new CultureInfo("zh-CN");
		PlayerPrefs.DeleteAll();
		Restart();
		Assert.Equal("zh", Localization.language);
		Assert.Equal("编辑模式：一根手指瞄准，按住第二根手指铺放方块。", Find("Label_note").GetComponent<UILabel>().text);
		Application.platform = RuntimePlatform.Android;
		CultureInfo.CurrentUICulture = new CultureInfo("fr-FR");
		Restart();
		Assert.Equal("en", Localization.language);
		CultureInfo.CurrentUICulture = new CultureInfo("zh-TW");
		Restart();
		Assert.Equal("zh", Localization.language);
		Assert.Equal("过关！终点方块全部倒下了。", Localization.Get("level_win"));
	}

	[Fact]
	public void ClearAllDataRemovesPrefsAndDesigns()
	{
		app.playerSaveData("sound", false);
		File.WriteAllText(app.dataPath + "20240101120000.png", "");
		// Clearing all data removes the prefs and every file in the data folder.
		Run("menu gui clear all data");
		Assert.False(PlayerPrefs.HasKey("sound"));
		Assert.Empty(Directory.GetFiles(app.dataPath));
	}

	[Fact]
	public void LoadingScreenTipsCubesThenOpensTheScene()
	{
		// Within 0.6 seconds the loading screen is up as scene 3 and tips between 1 and 9 of its
		// cubes with a sound. After 12 seconds it opens scene 2 and clears loadSceneName.
		app.loadScene("scene_level");
		Run("wait 0.6");
		Assert.Equal(3, Engine.loadedLevel);
		int tipped = Find("loading").transform.Cast().Count(c => !c.GetComponent<Rigidbody>().isKinematic);
		Assert.InRange(tipped, 1, 9);
		Assert.Contains(Engine.Objects, g => g.name == "One shot audio");
		Run("wait 12");
		Assert.Equal(2, Engine.loadedLevel);
		Assert.Equal("", app.loadSceneName);
	}
}
