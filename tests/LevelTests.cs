/*
 * Plays the level screen and the level designer. The tests open levels by tapping their grid
 * buttons, lay a chain that wins level 9, walk the verdict and menu buttons between levels, and
 * save and load a level through the designer's gui commands. Open waits first for the grid, then
 * for the level. The verdict is read from Label_win and is null while that label is absent.
 */
using UnityEngine;
using Xunit;

/// <summary>Jobs 20-24: the level screen and the level designer.</summary>
public class LevelTests : GameTest
{
	/// <summary>
	/// Several objects can share a level's name; the one with a UIButton is its grid item.
	/// </summary>
	static GameObject Item(string level) => Engine.Objects.First(g => g.name == level && g.GetComponent<UIButton>() != null);
	static string Verdict => Find("Label_win")?.GetComponent<UILabel>().text;
	static Transform[] Children(string name) => Find(name).transform.Cast().ToArray();

	void Open(string level)
	{
		Run("click Button_levels", "wait 0.5");
		Tap(Item(level));
		Run("wait 0.4");
	}

	/// <summary>Lays a chain from level 9's start cube towards its end cube, then runs it.</summary>
	void WinLevelNine()
	{
		// The start cube sits at (10, 0.1, 9.4). About 35 aims, 0.04 apart, lay cubes along z up
		// to about 10.8, and then the run gets 4 seconds.
		Run("click Button_edit", "wait 0.5", "touch 1 700 200");
		for (float z = 9.4f; z < 10.8f; z += 0.04f) Aim(new Vector3(10, 0.1f, z));
		Run("lift 0", "lift 1", "click Button_run", "wait 4");
	}

	[Fact]
	public void GridListsTheLevelsInOrderWithChecksOnClearedOnes()
	{
		// Cleared levels are saved before Restart so the new host reads them. Checks show on 9 and
		// then 3, because the item order follows app.levels.
		app.playerSaveData("winlevels", "<9><3>");
		Restart();
		Run("click Button_levels", "wait 0.5");
		var items = Engine.Objects.Where(g => g.GetComponent<UIButton>() != null && app.levels.Contains(g.name)).ToArray();
		Assert.Equal(app.levels, items.Select(i => i.name));
		Assert.All(items, i => Assert.Equal(320, i.GetComponentInChildren<UITexture>().mainTexture.width));
		Assert.Equal(new[] { "9", "3" }, items.Where(i => i.transform.FindChild("Texture_checkmark").gameObject.activeSelf).Select(i => i.name));
	}

	[Fact]
	public void TappingALevelPlacesItsPieces()
	{
		Open("9");
		Assert.Null(Find("Panel_grid"));
		Assert.Equal(new Vector3(10, 4.5f, 7.4f), Camera.main.transform.position);
		Assert.Equal(new Vector3(10, 0.1f, 9.4f), Children("cubes_start").Single().position);
		Assert.Equal(app.cubeEnd_Name, Children("cubes_end").Single().name);
		// Sorting on n != "ground_1" puts ground_1 first and keeps the two flags in their order.
		Assert.Equal(new[] { "ground_1", "flag_start", "flag_end" }, Children("level_ground").Select(t => t.name).OrderBy(n => n != "ground_1"));
		Assert.All(app.levels, level =>
		{
			float[] data = app.loadData(Application.streamingAssetsPath + "/" + level + "dat.dat");
			// In every bundled level, column 0 of rows 1 onward holds exactly one 0, at least one
			// 3 and at least one code from 10 to 12.
			var codes = Enumerable.Range(1, data.Length / 11 - 1).Select(r => (int)data[r * 11]).ToArray();
			Assert.Equal(1, codes.Count(c => c == 0));
			Assert.Contains(3, codes);
			Assert.Contains(codes, c => c >= 10 && c <= 12);
		});
	}

	[Fact]
	public void ChainToTheEndCubeWinsOnceAndNoChainLoses()
	{
		Open("9");
		// Running with no chain loses, records no cleared level and leaves the end cube standing.
		Run("click Button_run", "wait 1");
		Assert.Equal(Localization.Get("level_lose"), Verdict);
		Assert.Equal("", app.winLevels);
		Assert.False(Children("cubes_end").Single().GetComponent<script_prefabcube>().isDown());
		Run("click Button_reload", "wait 0.5");
		WinLevelNine();
		Assert.True(Children("cubes_end").Single().GetComponent<script_prefabcube>().isDown());
		Assert.Equal("You win! Every end cube fell.", Verdict);
		// Winning a second time still stores level 9 only once.
		Run("click Button_reload", "wait 0.5");
		WinLevelNine();
		Assert.Equal("<9>", app.playerLoadData("winlevels", ""));
	}

	[Fact]
	public void VerdictButtonsWalkTheLevels()
	{
		Open("9");
		// Closing the verdict returns to editing; Next opens level 10 with its single start cube.
		Run("click Button_run", "wait 1", "click Button_win_close");
		Assert.NotNull(Find("Panel_edit"));
		Run("click Button_run", "wait 1", "click Button_next", "wait 0.5");
		Assert.Equal("10", app.loadLevelName);
		Assert.Single(Children("cubes_start"));
		// From the last level, Next opens the level grid instead.
		app.loadLevelName = app.levels.Last();
		Run("click Button_run", "wait 1", "click Button_next", "wait 0.1");
		Assert.NotNull(Find("Panel_grid"));
		Run("click Button_grid_back");
		Assert.Equal(0, Engine.loadedLevel);
		// From the verdict or the menu, Levels opens the grid, Back opens scene 0 and Quit ends
		// the host.
		Open("0");
		Run("click Button_run", "wait 1", "click Button_levels");
		Assert.NotNull(Find("Panel_grid"));
		Open("1");
		Run("click Button_menu", "click Button_levels");
		Assert.NotNull(Find("Panel_grid"));
		Open("2");
		Run("click Button_menu", "click Button_back");
		Assert.Equal(0, Engine.loadedLevel);
		Open("3");
		Run("click Button_menu", "click Button_quit");
		Assert.True(host.Ended);
	}

	[Fact]
	public void DesignerSavesAndLoadsALevel()
	{
		string file = Application.streamingAssetsPath + "/test_levelsdat.dat";
		try
		{
			Open("9");
			// Saving under test_levels writes a PNG and a data file that matches level 9's to
			// three decimals; the finally block deletes both from the streaming assets.
			Run("set gui saveKey test_levels", "menu gui Save Scene");
			Assert.True(File.Exists(Application.streamingAssetsPath + "/test_levels.png"));
			float[] saved = app.loadData(file), level = app.loadData(Application.streamingAssetsPath + "/9dat.dat");
			Assert.Equal(level.Length, saved.Length);
			Assert.All(level.Zip(saved), p => Assert.Equal(p.First, p.Second, 3));
			// After the level is cleared, Load Scene restores the start cube and the three ground
			// pieces.
			script_cubes.me.newLevel();
			Run("wait 0.1");
			Assert.Empty(Children("cubes_start"));
			Run("menu gui Load Scene", "wait 0.1");
			Assert.Equal(new Vector3(10, 0.1f, 9.4f), Children("cubes_start").Single().position);
			Assert.Equal(3, Children("level_ground").Length);
		}
		finally
		{
			File.Delete(file);
			File.Delete(Application.streamingAssetsPath + "/test_levels.png");
		}
	}
}
