/*
 * Drives the design screen through the host's scripted clicks, touches and waits, then checks the
 * camera, the chain of cubes under "cubes", the button sprites and the files in app.dataPath. Each
 * test starts from a fresh host and most open the screen with Open. Laying goes through
 * GameTest.Lay and Aim, which hold finger 1 while finger 0 moves. Saved designs are read back with
 * Rows and split into rows of 11 floats. Sprite "background1" marks the highlighted button and
 * "background0" a plain one.
 */
using UnityEngine;
using Xunit;

/// <summary>Jobs 10-19: the design screen.</summary>
public class DesignTests : GameTest
{
	void Open() => Run("click Button_design", "wait 0.5");
	static Transform Start() => Find("cubes_start").transform.GetChild(0);
	/// <summary>
	/// Reads a design's float file for a key; the tests count rows as Length / 11, so 2 leading
	/// rows plus 5 cubes give 77 floats.
	/// </summary>
	static float[] Rows(string key) => app.loadData(app.dataPath + key + "dat.dat");

	[Fact]
	public void OpenRestoresWorkingCopyAndKey()
	{
		// The key is stored before opening, so the save at the end writes under this key and Rows
		// can read it back by name.
		app.playerSaveData("design_key", "20240101120000");
		Open();
		Lay(460, 160, 460, 200, 10);
		int count = Chain().Length;
		Assert.True(count >= 3);
		// Leaving through the menu and coming back keeps the same number of cubes, and the
		// highlight returns to Move even though Rotate was chosen last.
		Run("click Button_rotate", "click Button_menu", "click Button_back", "click Button_design", "wait 0.5");
		Assert.Equal(count, Chain().Length);
		Assert.Equal("background1", Sprite("Button_move"));
		Run("click Button_menu", "click Button_save");
		Assert.Equal(1 + 1 + count, Rows("20240101120000").Length / 11);
	}

	[Fact]
	public void ModesHighlightTheirButtonAndEditLooksDown()
	{
		Open();
		Run("click Button_rotate");
		Assert.Equal(("background0", "background1"), (Sprite("Button_move"), Sprite("Button_rotate")));
		Run("click Button_edit", "wait 0.3");
		Assert.Equal(("background0", "background1"), (Sprite("Button_rotate"), Sprite("Button_edit")));
		// Edit mode turns the camera to look straight down, at pitch 90.
		Assert.Equal(90, Camera.main.transform.rotation.eulerAngles.x, 0);
		Run("click Button_move");
		Assert.Equal(("background1", "background0"), (Sprite("Button_move"), Sprite("Button_edit")));
	}

	[Fact]
	public void PanStaysInsideTheGroundBounds()
	{
		Open();
		var cam = Camera.main.transform;
		Vector3 before = cam.position;
		Run("touch 0 400 240", "touch 0 300 240", "lift 0");
		// Dragging 100 pixels to the left moves the camera 100 * 0.03 * 4 * 0.02 = 0.24 along x
		// and leaves its height alone.
		Assert.Equal(before.x + 100 * 0.03f * 4 * 0.02f, cam.position.x, 3);
		Assert.Equal(before.y, cam.position.y, 3);
		// Unbounded, 81 such drags would add about 19.4 in x; the centre ray landing between 18.5
		// and 19 on the ground shows the pan is held at the ground's edge.
		for (int i = 0; i < 80; i++) Run("touch 0 400 240", "touch 0 300 240", "lift 0");
		Physics.Raycast(Camera.main.ScreenPointToRay(new Vector3(400, 240, 0)), out RaycastHit hit);
		Assert.InRange(hit.point.x, 18.5f, 19);
	}

	[Fact]
	public void OrbitPitchAndZoomDistanceAreClamped()
	{
		Open();
		var cam = Camera.main;
		// In Rotate mode a 20-pixel sideways drag yaws the camera by 20 * 7 * 0.02 = 2.8 degrees,
		// while the 300-pixel upward drag drives the pitch down to its lower bound of 5.
		Run("click Button_rotate", "touch 0 400 100", "touch 0 420 400", "lift 0");
		Assert.Equal(5, cam.transform.rotation.eulerAngles.x, 2);
		Assert.Equal(20 * 7 * 0.02f, cam.transform.rotation.eulerAngles.y, 2);
		// A 2400-pixel drag the other way stops the pitch at its upper bound of 90.
		Run("touch 0 400 400", "touch 0 400 -2000", "lift 0");
		Assert.Equal(90, cam.transform.rotation.eulerAngles.x, 2);
		// Spreading two fingers from 200 to 2700 pixels apart zooms in to the smallest distance,
		// 1.
		Run("click Button_move", "touch 0 300 240", "touch 1 500 240", "touch 1 3000 240");
		var script = cam.GetComponent<script_camera>();
		Assert.Equal(1, script.distance);
		// Bringing the fingers to 1 pixel apart zooms out to the largest distance, 15.
		Run("touch 1 301 240", "lift 0", "lift 1");
		Assert.Equal(15, script.distance);
		Physics.Raycast(cam.ScreenPointToRay(new Vector3(400, 240, 0)), out RaycastHit hit);
		// ScreenPointToRay starts on the near plane, so at the screen centre the camera-to-ground
		// distance is the hit distance plus nearClipPlane.
		Assert.Equal(15, hit.distance + cam.nearClipPlane, 2);
	}

	[Fact]
	public void EditModeScrollsAtTheScreenEdgeWithTwoFingers()
	{
		Open();
		Run("click Button_edit", "wait 0.5");
		var cam = Camera.main.transform;
		Vector3 before = cam.position;
		// With finger 1 held on the right and finger 0 mid-screen, the camera does not scroll.
		Run("touch 1 700 200", "touch 0 400 160", "wait 0.2");
		Assert.Equal(before, cam.position);
		// Finger 0 moved down to y 360, held there and nudged by one pixel, scrolls the camera
		// forward in z while its height stays the same.
		Run("touch 0 400 360", "wait 0.6", "touch 0 401 361", "wait 0.5", "lift 0", "lift 1");
		Assert.True(cam.position.z > before.z + 0.1f);
		Assert.Equal(before.y, cam.position.y, 3);
	}

	[Fact]
	public void FingerZeroAimsAndFingerOneLays()
	{
		Open();
		// Finger 0 alone shows the aim line but lays nothing, and Panel_center sits at the screen
		// centre (400, 240).
		Run("click Button_edit", "wait 0.5", "touch 0 460 160");
		Assert.NotNull(Find("lineborder"));
		var center = Find("Panel_center");
		Assert.Equal(new Vector2(400, 240).ToString(), ((Vector2)Host.ScreenPoint(center)).ToString());
		Assert.Empty(Find("cubes_start").transform.Cast());
		// The screen is already in edit mode, so Lay skips the edit click; lifting both fingers
		// removes the aim line.
		Lay(460, 160, 460, 240, 20, false);
		Assert.Null(Find("lineborder"));
		var chain = new[] { Start() }.Concat(Chain()).ToArray();
		Assert.True(chain.Length >= 8);
		// The start cube lands near z 10, and each cube, the start included, is 0.11 from the
		// next.
		Assert.Equal(10, Start().position.z, 1);
		for (int i = 1; i < chain.Length; i++)
			Assert.Equal(0.11f, Vector3.Distance(chain[i - 1].position, chain[i].position), 3);
	}

	[Fact]
	public void AimLooksPastCubesToTheGround()
	{
		Open();
		// The first cube near the edit band's corner, where the ray to its top meets the ground about 0.13 beyond it.
		Lay(685, 295, 685, 295, 1);
		// Finger 1 is held and finger 0 aimed just above the start cube. A single new cube at the
		// usual 0.11 spacing shows the aim passed the cube and landed on the ground instead of on
		// top.
		Run("touch 1 700 200");
		Aim(Start().position + new Vector3(0, 0.1f, 0));
		Run("lift 0", "lift 1");
		Assert.Equal(0.11f, Vector3.Distance(Start().position, Assert.Single(Chain()).position), 3);
	}

	[Fact]
	public void EachCubeTurnsAtMostThirtyDegreesAndNoneStacks()
	{
		Open();
		// A one-step lay leaves only the start cube; each of the 20 aims then points 0.15 along
		// the last cube's own x axis.
		Lay(460, 160, 460, 161, 1);
		Run("touch 1 700 200");
		for (int i = 0; i < 20; i++)
		{
			var last = Chain().LastOrDefault() ?? Start();
			Aim(last.position + last.rotation * new Vector3(0.15f, 0, 0));
		}
		Run("lift 0", "lift 1");
		var chain = new[] { Start() }.Concat(Chain()).ToArray();
		// The 20 aims produce only 11 cubes after the start. Cube i is turned 30 * i degrees, so
		// cube 11 sits at 330, and no two centres are closer than 0.033.
		Assert.Equal(12, chain.Length);
		for (int i = 1; i < chain.Length; i++)
			Assert.Equal(30 * i % 360, chain[i].rotation.eulerAngles.y, 1);
		Assert.All(chain, a => Assert.DoesNotContain(chain, b => a != b && Vector3.Distance(a.position, b.position) < 0.033f));
	}

	[Fact]
	public void ScreenCenterModeLaysWithOneFinger()
	{
		Open();
		Run("click Button_edit", "wait 0.5");
		// Aiming at the screen centre lets finger 0 alone lay cubes: a 20-pixel drag lays two
		// cubes after the start, which again sits near z 10.
		script_cubes.me.centerIs = script_cubes.CenterMode.ScreenCenter;
		Run("touch 0 400 240", "touch 0 400 250", "touch 0 400 260", "lift 0");
		Assert.Equal(2, Chain().Length);
		Assert.Equal(10, Start().position.z, 1);
	}

	[Fact]
	public void DeleteWalksBackToNone()
	{
		Open();
		Lay(460, 160, 460, 190, 8);
		var chain = Chain();
		Run("click Button_delete");
		// One delete removes only the newest cube.
		Assert.Equal(chain.Take(chain.Length - 1), Chain());
		// Here chain.Length - 1 clicks empty the chain, one more removes the start cube, and the
		// last two land on an empty design without throwing.
		for (int i = 0; i < chain.Length + 2; i++) Run("click Button_delete");
		Assert.Empty(Chain());
		Assert.Empty(Find("cubes_start").transform.Cast());
	}

	[Fact]
	public void ColourPanelTintsButtonAndNewCubes()
	{
		Open();
		// The colour button toggles its panel, and picking a swatch closes the panel as well.
		Run("click Button_color");
		Assert.NotNull(Find("Panel_color"));
		Run("click Button_color");
		Assert.Null(Find("Panel_color"));
		Run("click Button_color", "click color_3");
		Assert.Null(Find("Panel_color"));
		// Colours are compared as strings. The button takes palette entry 3, and cubes laid
		// afterwards use the material cube_color3.
		Assert.Equal(Scenes.palette[3].ToString(), Find("Sprite_color").GetComponent<UISprite>().color.ToString());
		Lay(460, 160, 460, 180, 5);
		Assert.All(Chain(), c => Assert.Equal("cube_color3", c.GetComponent<MeshRenderer>().sharedMaterial.name));
	}

	[Fact]
	public void RunSavesPushesKnocksAndEnds()
	{
		Open();
		Lay(460, 160, 460, 220, 15);
		Vector3 camera = Camera.main.transform.position, last = Chain().Last().position;
		// Running saves first. The single PNG named "20…" supplies the 14-character key, and its
		// data file holds 2 + cubes rows.
		Run("click Button_run");
		string key = Path.GetFileName(Directory.GetFiles(app.dataPath, "20*.png").Single())[..14];
		Assert.Equal(2 + Chain().Length, Rows(key).Length / 11);
		// As the run starts, the start cube is pushed past z 10.05, a one-shot sound plays and the
		// edit panel hides.
		Assert.True(Start().position.z > 10.05f);
		Assert.Contains(Engine.Objects, g => g.name == "One shot audio");
		Assert.True(app.mode_isRunning);
		Assert.Null(Find("Panel_edit"));
		// After 3 seconds the run is over. The panel is back, the last cube has moved more than 1
		// in z, the camera has moved and Run is no longer highlighted.
		Run("wait 3");
		Assert.False(app.mode_isRunning);
		Assert.NotNull(Find("Panel_edit"));
		Assert.True(Chain().Last().position.z > last.z + 1);
		Assert.NotEqual(camera, Camera.main.transform.position);
		Assert.Equal("background0", Sprite("Button_run"));
	}

	[Fact]
	public void RunWithNothingMovingEndsAfterHalfASecond()
	{
		Open();
		// With no chain, the Run button lights up and the run ends between 0.24 and 0.34 seconds
		// after the click.
		Run("click Button_run");
		Assert.Equal("background1", Sprite("Button_run"));
		Run("wait 0.24");
		Assert.True(app.mode_isRunning);
		Run("wait 0.1");
		Assert.False(app.mode_isRunning);
	}

	[Fact]
	public void SaveWritesChainInLayingOrderAndNewForgetsTheKey()
	{
		Open();
		Lay(460, 160, 460, 200, 10);
		// The last cube is deleted before saving. The key comes from the one data file that is not
		// the design_temp working copy.
		Run("click Button_delete", "click Button_menu", "click Button_save");
		string key = Path.GetFileName(Directory.GetFiles(app.dataPath, "*dat.dat").Single(f => !f.Contains("temp")))[..14];
		Assert.True(File.Exists(app.dataPath + key + ".png"));
		float[] rows = Rows(key);
		// Row 1 starts with 0. From row 2 on, each row is a cube with its z in column 3, in chain
		// order and rising, since the lay walked up the screen.
		Assert.Equal(0, rows[11]);
		var z = Enumerable.Range(2, rows.Length / 11 - 2).Select(r => rows[r * 11 + 3]).ToArray();
		Assert.Equal(Chain().Select(c => c.position.z), z);
		Assert.Equal(z.OrderBy(v => v), z);
		// New empties the chain, and leaving afterwards stores an empty design_key.
		Run("click Button_menu", "click Button_new");
		Assert.Empty(Chain());
		Run("click Button_menu", "click Button_back");
		Assert.Equal("", app.playerLoadData("design_key", "x"));
	}

	[Fact]
	public void GridListsSavedDesignsAndLoadsOrDeletesThem()
	{
		Open();
		Lay(460, 160, 460, 180, 5);
		// Saves one design, starts a new one, then copies the saved files under three more names.
		Run("click Button_menu", "click Button_save", "click Button_menu", "click Button_new");
		string file = Directory.GetFiles(app.dataPath, "20*dat.dat").Single();
		foreach (var other in new[] { "20240101120000", "19990101120000", "2024" })
		{
			File.Copy(file, app.dataPath + other + "dat.dat");
			File.Copy(file.Replace("dat.dat", ".png"), app.dataPath + other + ".png");
		}
		// Only two items appear: the saved design and the copy named 20240101120000. The
		// 19990101120000 and 2024 copies are not listed. Thumbnails are 320 by 192.
		Run("click Button_menu", "click Button_grid");
		var items = Engine.Objects.Where(g => g.name == "griditem").ToArray();
		Assert.Equal(2, items.Length);
		var item = items.Single(i => i.GetComponentInChildren<UILabel>().text == "20240101120000");
		Assert.Equal((320, 192), (item.GetComponentInChildren<UITexture>().mainTexture.width, item.GetComponentInChildren<UITexture>().mainTexture.height));
		// The first tap selects the item and the second presses its load button; the grid closes
		// and the two saved cubes come back.
		Tap(item);
		Tap(item.transform.FindChild("Button_loadscene").gameObject);
		Assert.Null(Find("Panel_grid"));
		Assert.Equal(2, Chain().Length);
		Run("click Button_menu", "click Button_grid");
		item = Engine.Objects.Single(g => g.name == "griditem" && g.GetComponentInChildren<UILabel>().text == "20240101120000");
		// Deleting hides the item and removes both of its files.
		Tap(item);
		Tap(item.transform.FindChild("Button_deletescene").gameObject);
		Assert.False(item.activeSelf);
		Assert.False(File.Exists(app.dataPath + "20240101120000.png") || File.Exists(app.dataPath + "20240101120000dat.dat"));
		Run("click Button_grid_back");
		Assert.NotNull(Find("Panel_edit"));
	}

	[Fact]
	public void MenuTogglesAsksForAdsAndLeavingSaves()
	{
		Open();
		// Standard output is captured to check that opening the menu asks for an interstitial ad,
		// then restored.
		var output = new StringWriter();
		Console.SetOut(output);
		Run("click Button_menu");
		Assert.NotNull(Find("Panel_menu"));
		Assert.Contains("interstitial", output.ToString());
		// Choosing a mode closes the menu.
		Run("click Button_move");
		Assert.Null(Find("Panel_menu"));
		Console.SetOut(new StreamWriter(Console.OpenStandardOutput()) { AutoFlush = true });
		Lay(460, 160, 460, 180, 5);
		// A pause right after laying writes no working copy; a pause 3 seconds later writes
		// design_temp with 2 + cubes rows.
		Run("pause");
		Assert.False(File.Exists(app.dataPath + "design_tempdat.dat"));
		Run("wait 3", "pause");
		Assert.Equal(2 + Chain().Length, Rows("design_temp").Length / 11);
		// Running saves the design, so after quitting the stored design_key has 14 characters.
		Run("click Button_run", "quit");
		Assert.Equal(14, app.playerLoadData("design_key", "").Length);
	}
}
