using System.Globalization;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Starts the host as a fresh program would: the scripts' state reset, an empty data folder, scene 0 open.
/// The data folder is one per test process, since app computes its paths once.</summary>
public abstract class GameTest : IDisposable
{
	protected static readonly string dir = Path.Combine(Path.GetTempPath(), "cubes-test-" + Environment.ProcessId + "-data");
	protected Host host;

	protected GameTest()
	{
		CultureInfo.CurrentUICulture = new CultureInfo("en-US");
		Application.platform = RuntimePlatform.LinuxPlayer;
		Application.dataPath = Host.SourceFolder();
		Application.persistentDataPath = dir;
		Time.time = 0;
		if (Directory.Exists(dir)) Directory.Delete(dir, true);
		PlayerPrefs.DeleteAll();
		app.mode = 0;
		app.mode_isRunning = false;
		app.enableControl = app.enableTouchZoom = app.isSound = true;
		app.cubeColor = 1;
		app.cubeDown_LastTime = 0;
		app.winLevels = app.loadSceneName = app.loadLevelName = "";
		foreach (var f in typeof(app.cameraView).GetFields(BindingFlags.NonPublic | BindingFlags.Static))
			if (f.Name.StartsWith("t_")) f.SetValue(null, -1f);
		Restart();
	}

	protected void Restart() => host = new Host(dir);

	protected string Run(params string[] commands) => string.Concat(commands.Select(host.Execute));

	protected static GameObject Find(string name) => Host.Find(name);

	protected static T[] All<T>() where T : class => Engine.Objects.Where(g => g.activeInHierarchy).SelectMany(g => g.GetComponents<T>()).ToArray();

	protected static string Sprite(string name) => Find(name).GetComponent<UISprite>().spriteName;

	/// <summary>Edit mode, then finger 1 held while finger 0 walks from one screen point to another, laying cubes at its aim.</summary>
	protected void Lay(float x0, float y0, float x1, float y1, int steps, bool edit = true)
	{
		if (edit) Run("click Button_edit", "wait 0.5");
		Run("touch 1 700 200");
		for (int i = 0; i <= steps; i++)
			Run(FormattableString.Invariant($"touch 0 {x0 + (x1 - x0) * i / steps} {y0 + (y1 - y0) * i / steps}"));
		Run("lift 0", "lift 1", "wait 0.3");
	}

	/// <summary>Puts finger 0 where its aim (the finger plus app.center_offset) falls on a world point.</summary>
	protected void Aim(Vector3 world)
	{
		Vector3 p = Camera.main.WorldToScreenPoint(world) - (Vector3)app.center_offset;
		Run(FormattableString.Invariant($"touch 0 {p.x} {p.y}"));
	}

	/// <summary>A touch pressed and released on a widget's screen point (one of several alike, such as grid items).</summary>
	protected void Tap(GameObject widget)
	{
		Vector3 p = Host.ScreenPoint(widget);
		Run(FormattableString.Invariant($"touch 0 {p.x} {p.y}"), "lift 0", "wait 0.1");
	}

	protected static Transform[] Chain() => Find("cubes").transform.Cast().ToArray();

	public void Dispose()
	{
		host.Quit();
		Directory.Delete(dir, true);
	}
}

static class TransformExtensions
{
	public static IEnumerable<Transform> Cast(this Transform t)
	{
		for (int i = 0; i < t.childCount; i++) yield return t.GetChild(i);
	}
}
