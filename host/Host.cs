// The start: does the engine's part for the game's scripts. It loads scene 0 from the scene table, runs the frame loop
// and takes typed commands, one a line (see README.md).
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;

public class Host
{
	public bool Ended { get; private set; }

	public Host(string persistentDataPath)
	{
		Application.dataPath = SourceFolder();
		Application.persistentDataPath = persistentDataPath;
		LayerMask.names[Scenes.GroundLayer] = app.layer_ground;
		LayerMask.names[Scenes.UILayer] = "UI";
		Engine.sceneNames = Scenes.names;
		Engine.buildScene = Scenes.Build;
		Engine.quitRequested = false;
		Engine.LoadScene(0);
		Engine.Step();
	}

	/// <summary>The game's src/ folder (Application.dataPath, as in the editor), found above the working or program folder.</summary>
	public static string SourceFolder()
	{
		foreach (var start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
			for (var dir = new DirectoryInfo(start); dir != null; dir = dir.Parent)
				if (File.Exists(Path.Combine(dir.FullName, "src", "app.cs"))) return Path.Combine(dir.FullName, "src");
		throw new DirectoryNotFoundException("the game's src/ folder is not above " + Directory.GetCurrentDirectory());
	}

	public static void Main(string[] args)
	{
		string data = Environment.GetEnvironmentVariable("CUBES_DATA")
			?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "standing-cubes");
		if (args.Length == 2 && args[0] == "--data") data = args[1];
		var host = new Host(Path.GetFullPath(data));
		string line;
		while (!host.Ended && (line = Console.ReadLine()) != null) Console.Write(host.Execute(line));
		host.Quit();
	}

	/// <summary>Runs one command; returns what it prints.</summary>
	public string Execute(string line)
	{
		string[] a = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
		if (a.Length == 0 || a[0].StartsWith("#") || Ended) return "";
		try
		{
			switch (a[0])
			{
				case "load":
					// A scene by index opens at once; by name it goes through the game's own loader, the loading screen first.
					if (int.TryParse(a[1], out int index)) Application.LoadLevel(index); else app.loadScene(a[1]);
					Frames(2);
					return "";
				case "click": return Click(a[1]);
				case "touch": Input.SetFinger(int.Parse(a[1]), new Vector2(Number(a[2]), Number(a[3]))); Frames(1); return "";
				case "lift": Input.LiftFinger(int.Parse(a[1])); Frames(1); return "";
				case "wait": Frames((int)Math.Round(Number(a[1]) / Time.deltaTime)); return "";
				case "show": return Show();
				case "menu": return Menu(a[1], string.Join(" ", a.Skip(2)));
				case "set": return Set(a[1], a[2], string.Join(" ", a.Skip(3)));
				case "pause": Engine.Broadcast("OnApplicationPause", true); return "";
				case "resume": Engine.Broadcast("OnApplicationPause", false); return "";
				case "quit": Quit(); return "";
			}
			return "unknown command: " + a[0] + "\n";
		}
		catch (IndexOutOfRangeException) { return "missing argument: " + line + "\n"; }
		catch (FormatException) { return "bad number: " + line + "\n"; }
	}

	static float Number(string s) => float.Parse(s, CultureInfo.InvariantCulture);

	/// <summary>Runs frames; a Quit from the scripts ends the program.</summary>
	public void Frames(int count)
	{
		for (int i = 0; i < count && !Ended; i++)
		{
			Engine.Step();
			if (Engine.quitRequested) Quit();
		}
	}

	/// <summary>Sends OnApplicationQuit and saves the preferences, as the engine does on quit.</summary>
	public void Quit()
	{
		if (Ended) return;
		Ended = true;
		Engine.Broadcast("OnApplicationQuit");
		PlayerPrefs.Save();
	}

	public static GameObject Find(string name) => Engine.Objects.FirstOrDefault(g => g.name == name && g.activeInHierarchy);

	public static Vector3 ScreenPoint(GameObject widget) => NGUITools.FindCameraForLayer(widget.layer).WorldToScreenPoint(widget.transform.position);

	/// <summary>A touch pressed and released on the first active widget of that name, then the frames its button's answer takes.</summary>
	string Click(string name)
	{
		var widget = Engine.Objects.FirstOrDefault(g => g.name == name && g.activeInHierarchy && g.GetComponent<UIWidget>() != null && g.GetComponent<Collider>() != null);
		if (widget == null) return "no active widget named " + name + "\n";
		int finger = 0;
		while (Input.IsDown(finger)) finger++;
		Input.SetFinger(finger, ScreenPoint(widget));
		Frames(1);
		Input.LiftFinger(finger);
		Frames(12);
		return "";
	}

	string Show()
	{
		var text = new StringBuilder();
		foreach (var root in Engine.Objects.Where(g => g.transform.parent == null).ToList()) Show(root, 0, text);
		return text.ToString();
	}

	static void Show(GameObject go, int depth, StringBuilder text)
	{
		if (!go.activeSelf) return;
		text.Append(' ', depth * 2).Append(go.name);
		var widget = go.GetComponent<UIWidget>();
		if (widget != null)
		{
			Vector3 p = ScreenPoint(go);
			text.Append($" @({p.x:F0}, {p.y:F0})");
		}
		else text.Append(' ').Append(go.transform.position);
		if (go.GetComponent<UILabel>() is UILabel label) text.Append($" text=\"{label.text}\"");
		if (go.GetComponent<UISprite>() is UISprite sprite)
		{
			if (sprite.spriteName != null) text.Append(" sprite=" + sprite.spriteName);
			if (sprite.color.r != 1 || sprite.color.g != 1 || sprite.color.b != 1) text.Append(" color=" + sprite.color);
		}
		if (go.GetComponent<UITexture>() is UITexture texture)
			text.Append(texture.mainTexture == null ? " texture=none" : $" texture={texture.mainTexture.width}x{texture.mainTexture.height}");
		if (go.GetComponent<Camera>() != null) text.Append(" rotation=" + go.transform.rotation.eulerAngles);
		if (go.CompareTag(app.tag_cube)) text.Append($" yaw={go.transform.rotation.eulerAngles.y:F1}");
		if (go.GetComponent<MeshRenderer>() is MeshRenderer renderer && renderer.sharedMaterial != null) text.Append(" material=" + renderer.sharedMaterial.name);
		if (go.GetComponent<AudioSource>() is AudioSource audio && audio.isPlaying) text.Append(" playing=" + audio.clip.name);
		text.Append('\n');
		for (int i = 0; i < go.transform.childCount; i++) Show(go.transform.GetChild(i).gameObject, depth + 1, text);
	}

	/// <summary>The editor's context menu: runs the method of that label on the object's scripts.</summary>
	string Menu(string objectName, string label)
	{
		var go = Engine.Objects.FirstOrDefault(g => g.name == objectName);
		var found = go?.GetComponents<MonoBehaviour>()
			.SelectMany(mb => mb.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
				.Where(m => m.GetCustomAttribute<UnityEngine.ContextMenu>()?.menuItem == label).Select(m => (mb, m))).FirstOrDefault();
		if (found?.m == null) return $"no context menu \"{label}\" on {objectName}\n";
		found.Value.m.Invoke(found.Value.mb, null);
		Frames(1);
		return "";
	}

	/// <summary>The editor's inspector: sets a field of the object's scripts.</summary>
	string Set(string objectName, string field, string value)
	{
		var go = Engine.Objects.FirstOrDefault(g => g.name == objectName);
		foreach (var mb in go?.GetComponents<Component>() ?? new Component[0])
		{
			var f = mb.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			if (f == null) continue;
			f.SetValue(mb, f.FieldType == typeof(string) ? value : Convert.ChangeType(value, f.FieldType, CultureInfo.InvariantCulture));
			return "";
		}
		return $"no field {field} on {objectName}\n";
	}
}
