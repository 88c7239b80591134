// The scene table: the four scenes built in code with the objects, fields and named children the scripts use.
// Art is blank: placeholder textures, silent clips, plain materials.
using System;
using UnityEngine;

/// <summary>
/// Builds scenes by index. Host hands Build to the engine as its scene builder.
/// </summary>
public static class Scenes
{
	/// <summary>
	/// The order must match Build's switch: 0 main menu, 1 design, 2 level, 3 loading.
	/// </summary>
	public static readonly string[] names = { "scene_main", "scene_design", "scene_level", "scene_loading" };
	/// <summary>
	/// The UI camera draws only UILayer and the main camera draws every other layer. Ground rays
	/// use GroundLayer.
	/// </summary>
	public const int GroundLayer = 8, UILayer = 9;
	/// <summary>
	/// Entry i colours button color_i and pairs with material cube_color i. Entry 0 (white) is the
	/// starting colour shown on Button_color.
	/// </summary>
	public static readonly Color[] palette = { new Color(1, 1, 1), new Color(1, 0.3f, 0.3f), new Color(0.3f, 1, 0.3f), new Color(0.3f, 0.5f, 1), new Color(1, 0.9f, 0.2f), new Color(0.7f, 0.3f, 1) };

	public static void Build(int index)
	{
		// An index outside 0..3 builds nothing.
		switch (index)
		{
			case 0: MainMenu(); break;
			case 1: CubeScene(false); break;
			case 2: CubeScene(true); break;
			case 3: Loading(); break;
		}
	}

	static GameObject Obj(string name, Transform parent, Vector3 position, int layer = 0)
	{
		var go = new GameObject(name) { layer = layer };
		// The parent is set before localPosition, so the position is taken relative to the parent.
		go.transform.parent = parent;
		go.transform.localPosition = position;
		return go;
	}

	static T Widget<T>(string name, Transform parent, float x, float y, int w, int h, float z = 0) where T : UIWidget
	{
		// Negative z puts a child widget nearer the UI camera, which sits at z -100, so child
		// sprites draw over their buttons.
		var widget = Obj(name, parent, new Vector3(x, y, z), UILayer).AddComponent<T>();
		widget.width = w; widget.height = h;
		return widget;
	}

	static GameObject Panel(string name, Transform parent, bool active, float z = 0)
	{
		var go = Obj(name, parent, new Vector3(0, 0, z), UILayer);
		go.SetActive(active);
		return go;
	}

	/// <summary>A sprite with a collider and a UIButton; a click calls <paramref name="onClick"/> with the button.</summary>
	static GameObject Button(string name, Transform parent, float x, float y, Action<GameObject> onClick, int w = 100, int h = 40, float z = 0)
	{
		var sprite = Widget<UISprite>(name, parent, x, y, w, h, z);
		// The collider matches the sprite's size. Host.Click only picks objects with both a
		// UIWidget and a Collider.
		sprite.gameObject.AddComponent<BoxCollider>().size = new Vector3(w, h, 1);
		var button = sprite.gameObject.AddComponent<UIButton>();
		button.normalSprite = "background0";
		// A null onClick adds no handler.
		if (onClick != null) EventDelegate.Add(button.onClick, () => onClick(sprite.gameObject));
		return sprite.gameObject;
	}

	/// <summary>The UI root far above the world, so the game's rays never reach it, with its orthographic camera (1 unit = 1 pixel).</summary>
	static Transform UIRoot()
	{
		var root = Obj("UI Root", null, new Vector3(0, 5000, 0), UILayer).transform;
		var cam = Obj("UI Camera", root, new Vector3(0, 0, -100), UILayer).AddComponent<Camera>();
		cam.orthographic = true;
		// Half the screen height makes one unit one pixel. With Screen.height 480 the size is 240.
		cam.orthographicSize = Screen.height / 2f;
		cam.cullingMask = 1 << UILayer;
		cam.gameObject.AddComponent<UICamera>();
		return root;
	}

	static Camera MainCamera(Vector3 position, Vector3 euler)
	{
		var cam = Obj("Main Camera", null, position).AddComponent<Camera>();
		// The MainCamera tag is what makes Camera.main, which the game's scripts use, find this
		// camera.
		cam.tag = "MainCamera";
		cam.cullingMask = ~(1 << UILayer);
		cam.transform.rotation = Quaternion.Euler(euler);
		return cam;
	}

	/// <summary>
	/// Mono at 22050 Hz, so 0.3 seconds is 6615 samples and 60 seconds is 1,323,000.
	/// </summary>
	static AudioClip Clip(string name, float seconds) => AudioClip.Create(name, (int)(seconds * 22050), 1, 22050, false, false);

	static void Sound()
	{
		var sound = Obj("sound", null, Vector3.zero).AddComponent<script_sound>();
		sound.sound_back1 = Clip("back1", 0.3f);
		sound.sound_cubedown = Clip("cubedown", 0.25f);
	}

	static GameObject Box(string name, Transform parent, Vector3 position, Vector3 scale, Material material, int layer = 0)
	{
		var go = Obj(name, parent, position, layer);
		go.transform.localScale = scale;
		go.AddComponent<BoxCollider>();
		go.AddComponent<MeshRenderer>().sharedMaterial = material;
		return go;
	}

	static void MainMenu()
	{
		MainCamera(new Vector3(0, 1, -10), Vector3.zero);
		var ui = UIRoot();
		Obj("language", null, Vector3.zero).AddComponent<Script_language>();
		Sound();
		var gui = Obj("gui", null, Vector3.zero).AddComponent<script_main_gui>();
		Action<GameObject> click = gui.buttons_onclick;
		Button("Button_design", ui, 0, 100, click, 200);
		Button("Button_levels", ui, 0, 40, click, 200);
		Button("Button_help", ui, 0, -20, click, 200);
		gui.buttonSound = Button("Button_sound", ui, -300, -180, click);
		Button("Button_quitgame", ui, 300, -180, click);
		// The help layout starts hidden, at z -10 so it lies in front of the main buttons.
		var help = Panel("Layout_help", ui, false, -10);
		Widget<UITexture>("Texture_help", help.transform, 0, 0, 500, 300);
		Button("Button_help_back", help.transform, 300, 180, click);
		gui.layoutHelp = help;

		// This panel starts shown, at z -20, in front of both the buttons and the help layout.
		var newv = Panel("Panel_newv_help", ui, true, -20).AddComponent<script_newv_help>();
		newv.bundleVersion = "1.0";
		newv.images = new Texture[] { new Texture2D(400, 240) { name = "help_0" }, new Texture2D(400, 240) { name = "help_1" } };
		Widget<UITexture>("Texture_imageShow", newv.transform, 0, 40, 400, 240);
		Widget<UILabel>("Label_page", newv.transform, 0, -110, 100, 30);
		Widget<UILabel>("Label_note", newv.transform, 0, -150, 400, 30);
		Button("Button_newv_next", newv.transform, 300, -110, newv.buttons_onclick);
	}

	static void CubeScene(bool level)
	{
		var camera = MainCamera(new Vector3(10, 4, 6), new Vector3(45, 0, 0));
		// 4 * sqrt(2) is about 5.66.
		camera.gameObject.AddComponent<script_camera>().distance = 4 * (float)Math.Sqrt(2);
		var materials = new Material[palette.Length];
		for (int i = 0; i < materials.Length; i++) materials[i] = new Material("cube_color" + i);
		var groundMaterial = new Material("ground");

		// The walkable ground: its top at y 0 in the design scene; in the level scene a floor below the level's pieces.
		var ground = Box(app.ground_Name, null, new Vector3(10, level ? -1.5f : -0.5f, 10), new Vector3(level ? 40 : 20, 1, level ? 40 : 20), groundMaterial, GroundLayer);
		ground.AddComponent<script_ground>();

		var ui = UIRoot();
		var cubes = Obj("cubes", null, Vector3.zero).AddComponent<script_cubes>();
		cubes.cubeMaterials = materials;
		cubes.cubesStart = Obj("cubes_start", null, Vector3.zero).transform;
		cubes.cubesEnd = Obj("cubes_end", null, Vector3.zero).transform;
		cubes.cubesLevel = Obj("cubes_level", null, Vector3.zero).transform;
		cubes.ground = Obj("level_ground", null, Vector3.zero).transform;
		// Cubes are named with the app names because the save code tells types apart by name.
		cubes.prefab_Cube = Cube(app.cube_Name, materials[0], false);
		cubes.prefab_Cube_Start = Cube(app.cubeStart_Name, materials[0], false);
		cubes.prefab_Cube_End = Cube(app.cubeEnd_Name, materials[0], false);
		cubes.prefab_Cube_Ground = Cube(app.cube_ground_Name, materials[0], true);
		// Pieces are 0.2 thick. Their names must match the names saveLevelData checks for.
		cubes.prefab_Ground_0 = Piece("ground_0", new Vector3(2, 0.2f, 2), groundMaterial, true);
		cubes.prefab_Ground_1 = Piece("ground_1", new Vector3(1, 0.2f, 4), groundMaterial, true);
		cubes.prefab_Ground_2 = Piece("ground_2", new Vector3(4, 0.2f, 1), groundMaterial, true);
		cubes.prefab_Flag_Start = Piece("flag_start", new Vector3(0.05f, 0.3f, 0.05f), groundMaterial, false);
		cubes.prefab_Flag_End = Piece("flag_end", new Vector3(0.05f, 0.3f, 0.05f), groundMaterial, false);
		cubes.prefab_Flag_Through = Piece("flag_through", new Vector3(0.05f, 0.3f, 0.05f), groundMaterial, false);
		var center = Widget<UISprite>("Panel_center", ui, 0, 0, 40, 40);
		center.spriteName = "cross";
		// Hidden at start. script_cubes shows it while finger 0 is down in cross mode.
		center.gameObject.SetActive(false);
		cubes.panelCenter = center.gameObject;
		var border = Obj("lineborder", null, Vector3.zero).AddComponent<script_lineborder>();
		border.left = Obj("left", border.transform, Vector3.zero).AddComponent<LineRenderer>();
		border.top = Obj("top", border.transform, Vector3.zero).AddComponent<LineRenderer>();
		border.right = Obj("right", border.transform, Vector3.zero).AddComponent<LineRenderer>();
		border.bottom = Obj("bottom", border.transform, Vector3.zero).AddComponent<LineRenderer>();
		border.gameObject.SetActive(false);
		cubes.lineBorder = border.gameObject;
		Sound();

		var guiObject = Obj("gui", null, Vector3.zero);
		guiObject.AddComponent<AudioSource>().clip = Clip("background", 60);
		guiObject.AddComponent<AdMobPlugin>();
		if (level)
		{
			var gui = guiObject.AddComponent<script_level_gui>();
			Action<GameObject> click = gui.buttons_onclick;
			gui.saveKey = "";
			gui.cubes = cubes.gameObject;
			Panels(ui, click, gui.panelTop = Panel("Panel_top", ui, true), gui.panelEdit = Panel("Panel_edit", ui, true), gui.panelColor = Panel("Panel_color", ui, false), out gui.buttonColor);
			var panelWin = gui.panelWin = Panel("Panel_win", ui, false);
			gui.panelWinLabel = Widget<UILabel>("Label_win", panelWin.transform, 0, 60, 300, 40).gameObject;
			var panelGrid = gui.panelGrid = Panel("Panel_grid", ui, false);
			var panelMenu = gui.panelMenu = Panel("Panel_menu", ui, false);
			Grid(panelGrid, click, out gui.scrollView, out gui.scrollGrid);
			gui.prefab_scrollviewitem = Item("levelitem", null);
			// The checkmark starts hidden and sits in front of the thumbnail.
			Widget<UITexture>("Texture_checkmark", gui.prefab_scrollviewitem.transform, 40, -40, 30, 30, -1).gameObject.SetActive(false);
			// Called only after the checkmark is added, so the prefab includes it.
			Engine.MakeAsset(gui.prefab_scrollviewitem);
			string[] win = { "Button_win_close", "Button_reload", "Button_next", "Button_levels" };
			// Buttons at x -180, -60, 60 and 180.
			for (int i = 0; i < win.Length; i++) Button(win[i], panelWin.transform, -180 + 120 * i, -40, click);
			string[] menu = { "Button_levels", "Button_back", "Button_quit" };
			for (int i = 0; i < menu.Length; i++) Button(menu[i], panelMenu.transform, 330, 150 - 50 * i, click);
		}
		else
		{
			var gui = guiObject.AddComponent<script_design_gui>();
			Action<GameObject> click = gui.buttons_onclick;
			gui.cubes = cubes.gameObject;
			Panels(ui, click, gui.panelTop = Panel("Panel_top", ui, true), gui.panelEdit = Panel("Panel_edit", ui, true), gui.panelColor = Panel("Panel_color", ui, false), out gui.buttonColor);
			var panelWin = gui.panelWin = Panel("Panel_win", ui, false);
			Widget<UILabel>("Label_win", panelWin.transform, 0, 60, 300, 40);
			var panelGrid = gui.panelGrid = Panel("Panel_grid", ui, false);
			var panelMenu = gui.panelMenu = Panel("Panel_menu", ui, false);
			Grid(panelGrid, click, out gui.scrollView, out gui.scrollGrid);
			// The label is made without a parent. Item moves it under the item first.
			var item = gui.prefab_scrollviewitem = Item("griditem", Widget<UILabel>("Label", null, 0, -55, 120, 20).transform);
			Button("Button_deletescene", item.transform, -35, 40, null, 40, 30, -1);
			Button("Button_loadscene", item.transform, 35, 40, null, 40, 30, -1);
			Engine.MakeAsset(item);
			string[] menu = { "Button_grid", "Button_save", "Button_new", "Button_back", "Button_quit" };
			for (int i = 0; i < menu.Length; i++) Button(menu[i], panelMenu.transform, 330, 150 - 50 * i, click);
		}
	}

	static void Panels(Transform ui, Action<GameObject> click, GameObject top, GameObject edit, GameObject color, out GameObject buttonColor)
	{
		string[] topButtons = { "Button_move", "Button_rotate", "Button_run" };
		// x -330, -220 and -110, along the top row at y 210.
		for (int i = 0; i < topButtons.Length; i++) Button(topButtons[i], top.transform, -330 + 110 * i, 210, click);
		Button("Button_menu", top.transform, 330, 210, click);
		Button("Button_edit", edit.transform, -330, -210, click);
		Button("Button_delete", edit.transform, -220, -210, click);
		buttonColor = Button("Button_color", edit.transform, -110, -210, click);
		Widget<UISprite>("Sprite_color", buttonColor.transform, 0, 0, 30, 30, -1).color = palette[0];
		for (int i = 0; i < palette.Length; i++)
		{
			// Six swatches at x -330 to -30, 60 apart.
			var b = Button("color_" + i, color.transform, -330 + 60 * i, -150, click, 50, 50);
			Widget<UISprite>("Sprite", b.transform, 0, 0, 40, 40, -1).color = palette[i];
		}
	}

	static void Grid(GameObject panelGrid, Action<GameObject> click, out GameObject scrollView, out GameObject scrollGrid)
	{
		scrollView = Obj("ScrollView", panelGrid.transform, Vector3.zero, UILayer);
		// The grid starts at the top left of the panel, at (-330, 190).
		scrollGrid = Obj("Grid", scrollView.transform, new Vector3(-330, 190, 0), UILayer);
		Button("Button_grid_back", panelGrid.transform, 330, 210, click);
	}

	/// <summary>A grid item: a button with a thumbnail texture (and the label, if given, first); made a prefab once complete.</summary>
	static GameObject Item(string name, Transform label)
	{
		var item = Button(name, null, 0, 0, null, 120, 140);
		if (label != null) label.parent = item.transform;
		Widget<UITexture>("Texture", item.transform, 0, 0, 120, 72, -0.5f);
		return item;
	}

	static Transform Cube(string name, Material material, bool kinematic)
	{
		// A 0.2-high cube centred at y 0.1 rests with its base at y 0. This matches cubeY in
		// script_cubes.
		var cube = Box(name, null, new Vector3(0, 0.1f, 0), new Vector3(0.1f, 0.2f, 0.03f), material);
		cube.tag = app.tag_cube;
		cube.AddComponent<Rigidbody>().isKinematic = kinematic;
		cube.AddComponent<script_prefabcube>();
		return Engine.MakeAsset(cube.transform);
	}

	/// <summary>A level piece prefab: a box whose top lies at its position (ground pieces collide, flags do not).</summary>
	static Transform Piece(string name, Vector3 scale, Material material, bool solid)
	{
		var piece = Box(name, null, Vector3.zero, scale, material, solid ? GroundLayer : 0);
		var box = piece.GetComponent<BoxCollider>();
		// With scale y 0.2, a centre at -0.5 puts the collider from -0.2 to 0 below the position.
		box.center = new Vector3(0, -0.5f, 0);
		// Flags sit on layer 0 with the collider off, so ground rays pass through them.
		box.enabled = solid;
		return Engine.MakeAsset(piece.transform);
	}

	static void Loading()
	{
		MainCamera(new Vector3(1.1f, 0.3f, -1.5f), new Vector3(10, 0, 0));
		Sound();
		var material = new Material("loading");
		Box("floor", null, new Vector3(1, -0.5f, 0), new Vector3(4, 1, 2), material);
		var loading = Obj("loading", null, Vector3.zero).AddComponent<script_loading>();
		// Ten kinematic cubes named "1" to "10", at x 0.2 to 2.0, each turned 90 degrees.
		for (int i = 1; i <= 10; i++)
		{
			var cube = Box(i.ToString(), loading.transform, new Vector3(0.2f * i, 0.1f, 0), new Vector3(0.1f, 0.2f, 0.03f), material);
			cube.transform.localRotation = Quaternion.Euler(0, 90, 0);
			cube.AddComponent<Rigidbody>().isKinematic = true;
		}
	}
}
