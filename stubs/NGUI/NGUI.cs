// Small working replacement of the NGUI members the scripts call: widgets, buttons with onClick delegates, UICamera's
// touch tracking and widget raycast, Localization from src/Resources/Localization.txt, NGUITools.FindCameraForLayer.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;

public class EventDelegate
{
	public delegate void Callback();
	readonly Callback callback;
	public EventDelegate(Callback callback) { this.callback = callback; }

	public static void Add(List<EventDelegate> list, Callback callback) { list.Add(new EventDelegate(callback)); }
	public static void Execute(List<EventDelegate> list)
	{
		foreach (var d in list.ToList()) d.callback();
	}
}

public class UIWidget : MonoBehaviour
{
	public Color color = Color.white;
	public int width = 100, height = 100;
	public Vector2 localSize { get { return new Vector2(width, height); } }
}

public class UISprite : UIWidget
{
	public string spriteName;
}

public class UILabel : UIWidget
{
	public string text = "";
}

public class UITexture : UIWidget
{
	public Texture mainTexture;
}

public class UIButton : MonoBehaviour
{
	public List<EventDelegate> onClick = new List<EventDelegate>();
	string mNormalSprite;

	/// <summary>The sprite shown while the button is idle; the button's own sprite follows it.</summary>
	public string normalSprite
	{
		get { return mNormalSprite; }
		set
		{
			mNormalSprite = value;
			UISprite sprite = GetComponent<UISprite>();
			if (sprite != null) sprite.spriteName = value;
		}
	}
}

/// <summary>Tracks the touches each frame and clicks the button that a touch is pressed and released on.</summary>
public class UICamera : MonoBehaviour
{
	public class MouseOrTouch
	{
		public Vector2 pos;
		public GameObject pressed;
	}

	static readonly Dictionary<int, MouseOrTouch> touches = new Dictionary<int, MouseOrTouch>();
	public static GameObject hoveredObject;

	public static int touchCount { get { return touches.Count; } }

	public static MouseOrTouch GetTouch(int id)
	{
		MouseOrTouch touch;
		if (!touches.TryGetValue(id, out touch)) touches[id] = touch = new MouseOrTouch();
		return touch;
	}

	/// <summary>Whether an active widget with a collider lies under the screen point, seen through a UI camera.</summary>
	public static bool Raycast(Vector3 inPos)
	{
		foreach (UICamera ui in FindObjectsOfType(typeof(UICamera)))
		{
			Camera cam = ui.camera;
			RaycastHit hit;
			if (cam != null && Physics.Raycast(cam.ScreenPointToRay(inPos), out hit, Mathf.Infinity, cam.cullingMask))
			{
				hoveredObject = hit.collider.gameObject;
				return true;
			}
		}
		hoveredObject = null;
		return false;
	}

	void Update()
	{
		foreach (Touch t in Input.touches)
		{
			MouseOrTouch touch = GetTouch(t.fingerId);
			touch.pos = t.position;
			if (t.phase == TouchPhase.Began)
			{
				touch.pressed = Raycast(t.position) ? hoveredObject : null;
			}
			else if (t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled)
			{
				touches.Remove(t.fingerId);
				if (touch.pressed != null && Raycast(t.position) && hoveredObject == touch.pressed)
				{
					UIButton button = touch.pressed.GetComponent<UIButton>();
					if (button != null && button.enabled) EventDelegate.Execute(button.onClick);
				}
			}
		}
	}
}

/// <summary>The string table: a CSV file whose header is KEY followed by the language names.</summary>
public static class Localization
{
	static Dictionary<string, string[]> table;
	static string[] languages;
	static int column = 1;

	public static string language
	{
		get { Load(); return languages[column]; }
		set { Load(); int i = System.Array.IndexOf(languages, value); if (i > 0) column = i; }
	}

	public static string Get(string key)
	{
		Load();
		string[] row;
		return table.TryGetValue(key, out row) && column < row.Length ? row[column] : key;
	}

	static void Load()
	{
		if (table != null) return;
		table = new Dictionary<string, string[]>();
		languages = new[] { "KEY" };
		string path = Application.dataPath + "/Resources/Localization.txt";
		if (!File.Exists(path)) return;
		foreach (string line in File.ReadAllLines(path, Encoding.UTF8))
		{
			string[] cells = Split(line);
			if (cells.Length < 2) continue;
			if (languages.Length == 1) languages = cells; else table[cells[0]] = cells;
		}
	}

	// Splits one CSV line; a quoted cell may hold commas and doubled quotes.
	static string[] Split(string line)
	{
		var cells = new List<string>();
		var cell = new StringBuilder();
		bool quoted = false;
		for (int i = 0; i < line.Length; i++)
		{
			char c = line[i];
			if (quoted && c == '"' && i + 1 < line.Length && line[i + 1] == '"') { cell.Append('"'); i++; }
			else if (c == '"') quoted = !quoted;
			else if (c == ',' && !quoted) { cells.Add(cell.ToString()); cell.Clear(); }
			else cell.Append(c);
		}
		cells.Add(cell.ToString());
		return cells.ToArray();
	}
}

public static class NGUITools
{
	/// <summary>The first enabled camera that draws the given layer.</summary>
	public static Camera FindCameraForLayer(int layer)
	{
		return Camera.allCameras.FirstOrDefault(c => (c.cullingMask & (1 << layer)) != 0);
	}
}
