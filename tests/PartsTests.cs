/*
 * Tests drive the running game through the shared fixture's host, app and Run helpers, then check
 * results against numbers derived from an 800 by 480 screen. They cover fitting a camera to two
 * markers, saved player values, raw float files, screen capture, cached view edges and both widths
 * of cube design rows.
 */
using UnityEngine;
using Xunit;

/// <summary>Jobs 25 and 26: UIViewport and app's public calls, and the rules they rest on.</summary>
public class PartsTests : GameTest
{
	[Fact]
	public void ViewportFitsCameraToMarkers()
	{
		var source = Find("UI Camera").GetComponent<Camera>();
		var go = new GameObject("viewport");
		var viewport = go.AddComponent<Camera>();
		var fit = go.AddComponent<UIViewport>();
		fit.sourceCamera = source;
		fit.fullSize = 300;
		fit.topLeft = new GameObject("tl").transform;
		fit.topLeft.position = new Vector3(-300, 5200, 0);
		fit.bottomRight = new GameObject("br").transform;
		fit.bottomRight.position = new Vector3(100, 4900, 0);
		// Lets two frames run before the rect and size are read.
		host.Frames(2);
		// The markers span 400 units of an 800-wide screen, starting 100 in (0.125 and 0.5), and
		// 300 of 480 rows, starting 140 up; comparing printed forms absorbs tiny float
		// differences.
		Assert.Equal(new Rect(0.125f, 140 / 480f, 0.5f, 300 / 480f).ToString(), viewport.rect.ToString());
		// 187.5 equals fullSize 300 scaled by the rect's height fraction 300/480.
		Assert.Equal(187.5f, viewport.orthographicSize, 3);
	}

	[Fact]
	public void PlayerDataRoundTripsAsXmlAndFallsBackToDefault()
	{
		Assert.Equal(7, app.playerLoadData("n", 7));
		app.playerSaveData("n", 42);
		Assert.StartsWith("<?xml", PlayerPrefs.GetString("n"));
		// Restarting shows the value is read back from stored prefs, not from memory.
		Restart();
		Assert.Equal(42, app.playerLoadData("n", 7));
		app.ClearData("n");
		Assert.Equal(7, app.playerLoadData("n", 7));
	}

	[Fact]
	public void RawFloatsRoundTripAndMissingFileGivesNull()
	{
		string file = Path.Combine(dir, "floats.dat");
		app.saveData(file, new[] { 1.5f, -2f, 3.25f });
		// 12 bytes is three 4-byte floats, so the file holds no header.
		Assert.Equal(12, new FileInfo(file).Length);
		Assert.Equal(new[] { 1.5f, -2f, 3.25f }, app.loadData(file));
		Assert.Null(app.loadData(file + ".none"));
	}

	[Fact]
	public void CaptureWritesPngAtFortyPercent()
	{
		string file = Path.Combine(dir, "shot.png");
		var shot = app.CaptureCamera(Camera.main, file);
		// 320 by 192 is forty percent of 800 by 480.
		Assert.Equal((320, 192), (shot.width, shot.height));
		var read = new Texture2D(1, 1);
		Assert.True(read.LoadImage(File.ReadAllBytes(file)));
		Assert.Equal((320, 192), (read.width, read.height));
		// The camera's target texture must be left cleared after capture.
		Assert.Null(Camera.main.targetTexture);
	}

	[Fact]
	public void CameraViewEdgesAreCachedForATenthOfASecond()
	{
		Run("load 1", "wait 0.2");
		var cam = Camera.main.transform;
		var at = new Vector3(10, 0, 10);
		float left = app.cameraView.getLeft(at), right = app.cameraView.getRight(at);
		Assert.True(left > right, "a negative depth mirrors the view");
		Assert.Equal(Camera.main.ViewportToWorldPoint(new Vector3(0, 1, -cam.position.y)).z, app.cameraView.getTop(at), 4);
		cam.position += new Vector3(3, 0, 0);
		// An unchanged edge after moving the camera proves the cached value was returned.
		Assert.Equal(left, app.cameraView.getLeft(at));
		Run("wait 0.12");
		// After the tenth of a second passes, the 3-unit shift appears in the left edge.
		Assert.Equal(left + 3, app.cameraView.getLeft(at), 3);
	}

	[Fact]
	public void CubeDataReadsOldEightWideAndElevenWideRows()
	{
		Run("load 1", "wait 0.2");
		var cubes = script_cubes.me;
		cubes.newDesign();
		Run("wait 0.1");
		// Camera row, then a start cube and a chain cube; column 7 of the camera row is 0: 8 wide, colour in column 7.
		cubes.loadData(new float[] { 10, 6, 4, 40, 0, 0, 7, 0, 0, 1, 0.1f, 2, 0, 90, 0, 3, 1, 1, 0.1f, 2.11f, 0, 90, 0, 4 });
		Assert.Equal(7, Camera.main.GetComponent<script_camera>().distance);
		var start = Find("cubes_start").transform.GetChild(0);
		Assert.Equal(3, start.GetComponent<script_prefabcube>().cubeColor);
		Assert.Equal(90, start.rotation.eulerAngles.y, 3);
		// Single also asserts exactly one chain cube was built.
		var chain = Chain().Single();
		Assert.Equal(4, chain.GetComponent<script_prefabcube>().cubeColor);
		Assert.Same(start, chain.GetComponent<script_prefabcube>().prevCube);

		cubes.newDesign();
		Run("wait 0.1");
		// Column 7 of the camera row is 1, so rows are 11 wide: position, rotation, scale 0.2,
		// 0.3, 0.4, then colour 5.
		cubes.loadData(new float[] { 10, 6, 4, 40, 0, 0, 7, 1, 0, 0, 0, 0, 1, 0.1f, 2, 0, 0, 0, 0.2f, 0.3f, 0.4f, 5 });
		start = Find("cubes_start").transform.GetChild(0);
		Assert.Equal(new Vector3(0.2f, 0.3f, 0.4f), start.localScale);
		Assert.Equal(5, start.GetComponent<script_prefabcube>().cubeColor);
	}
}
