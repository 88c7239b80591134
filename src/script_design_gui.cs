/*
 * Runs the level-design scene. It keeps one editable set of cubes in script_cubes, switches
 * between four panel layouts, and handles every UI button by its GameObject name in one coroutine.
 * Start restores the last working copy from a temp data file, and saveGame writes it back on
 * pause, on quit or when leaving the scene. A design gets a timestamp key when it is first run or
 * saved. The grid panel lists saved designs by scanning png files for that key, and lets the user
 * load or delete each one. Mode and control flags live in the static app class, which the camera
 * and cubes share.
 */
using UnityEngine;
using System.Collections;
using System.IO;
using System;

public class script_design_gui : MonoBehaviour
{
	//廣告
	private AdMobPlugin admob;

	public GameObject prefab_scrollviewitem;

	public GameObject panelTop;
	public GameObject panelMenu;
	public GameObject panelEdit;
	public GameObject panelColor;
	public GameObject panelWin;
	public GameObject panelGrid;

	public GameObject cubes;
	public GameObject buttonColor;

	public GameObject scrollView;
	public GameObject scrollGrid;

	private script_cubes sCubes;
	private script_camera sCamera;

	private Touch touch;
	private Ray ray;
	private RaycastHit hit;
	private bool ishit;
	
	//關卡儲存
	private String key_scene = "design_key";
	/// <summary>
	/// key_scene_temp names the working-copy file. key_scene_value holds the current design's
	/// timestamp key and stays empty until the design is first run or saved.
	/// </summary>
	private String key_scene_temp = "design_temp";
	private String key_scene_value = String.Empty;
	
	void Awake()
	{
		//廣告
		admob = GetComponent<AdMobPlugin>();
		
		sCubes = cubes.GetComponent<script_cubes>();
		sCamera = Camera.main.GetComponent<script_camera>();
		
		// Background music plays only when the app-wide sound flag is on.
		if(app.isSound) audio.Play();
	}

	/// <summary>
	/// Runs through Invoke after a UI touch. Control comes back only while the top panel shows, so
	/// the Win and Grid layouts keep it off.
	/// </summary>
	void enableControl()
	{
		if(panelTop.activeSelf) app.enableControl = true;
	}

	void Start()
	{
		//載入最後紀錄key
		key_scene_value = app.playerLoadData<String>(key_scene, String.Empty);
		
		// Reads the working copy that saveGame last wrote under key_scene_temp, so an unfinished
		// design survives a restart.
		sCubes.loadData(app.loadData(app.dataPath + key_scene_temp + "dat.dat"));

		app.mode = app.Mode_Move;
		
		setButtonState();
	}

	void Update()
	{
		if(app.enableControl && UICamera.touchCount > 0)
		{
			// A touch on an NGUI widget turns scene control off and schedules enableControl 0.2 s
			// later, so tapping a button does not also move the scene.
			if(UICamera.Raycast(UICamera.GetTouch(0).pos))
			{
				//無法view到camera
				if(app.enableControl)
				{
					app.enableControl = false;
					
					Invoke("enableControl",0.2f);
				}
			}
		}
		
		if(app.mode_isRunning)
		{
			//如果時間過了，方塊還沒掉下來並且沒有碰到Win，代表這個設計是錯的~~~
			if(Time.time - app.cubeDown_LastTime > 2)
			{
				app.mode_isRunning = false;
				
				setButtonState();
				
				//沒有完成設計好的遊戲
				setPanelState(PanelState.Normal);
			}
		}
	}

	/// <summary>
	/// Normal shows the top and edit panels, Running only the top panel, and Win and Grid only
	/// their own panel. Every state closes the menu and color panels.
	/// </summary>
	enum PanelState{
		Normal,Running,Win,Grid
	};
	/// <summary>
	/// Control is on only for Normal and Running. Grid also rebuilds the saved-design list each
	/// time it opens.
	/// </summary>
	void setPanelState(PanelState state)
	{
		switch(state)
		{
		case PanelState.Normal:
			panelTop.SetActive(true);
			panelMenu.SetActive(false);
			panelEdit.SetActive(true);
			panelColor.SetActive(false);
			panelWin.SetActive(false);
			panelGrid.SetActive(false);
			
			app.enableControl = true;
			break;
		case PanelState.Running:
			panelTop.SetActive(true);
			panelMenu.SetActive(false);
			panelEdit.SetActive(false);
			panelColor.SetActive(false);
			panelWin.SetActive(false);
			panelGrid.SetActive(false);
			
			app.enableControl = true;
			break;
		case PanelState.Win:
			panelTop.SetActive(false);
			panelMenu.SetActive(false);
			panelEdit.SetActive(false);
			panelColor.SetActive(false);
			panelWin.SetActive(true);
			panelGrid.SetActive(false);
			
			app.enableControl = false;
			break;
		case PanelState.Grid:
			panelTop.SetActive(false);
			panelMenu.SetActive(false);
			panelEdit.SetActive(false);
			panelColor.SetActive(false);
			panelWin.SetActive(false);
			panelGrid.SetActive(true);
			
			app.enableControl = false;
			
			loadScrollView();
			break;
		}
	}

	/// <summary>
	/// Sets each button's normal sprite to background1 when it matches the current app.mode or a
	/// running simulation, and to background0 otherwise. Buttons are found by child name, so a
	/// renamed button loses its highlight.
	/// </summary>
	void setButtonState()
	{
		Transform child;
		
		for(int i=0;i<panelTop.transform.childCount;i++){
			child = panelTop.transform.GetChild(i);
			
			if(child.name.Equals("Button_move")) child.GetComponent<UIButton>().normalSprite = (app.mode == app.Mode_Move) ? "background1":"background0";
			if(child.name.Equals("Button_rotate")) child.GetComponent<UIButton>().normalSprite = (app.mode == app.Mode_Rotate) ? "background1":"background0";
			if(child.name.Equals("Button_run")) child.GetComponent<UIButton>().normalSprite = (app.mode_isRunning) ? "background1":"background0";
		}
		
		for(int i=0;i<panelEdit.transform.childCount;i++){
			child = panelEdit.transform.GetChild(i);
			
			if(child.name.Equals("Button_edit")) child.GetComponent<UIButton>().normalSprite = (app.mode == app.Mode_Edit) ? "background1":"background0";
		}
	}

	/// <summary>
	/// NGUI button callbacks come here. The work runs in a coroutine so the button can shrink for a
	/// pressed look and be restored 0.1 s later.
	/// </summary>
	public void buttons_onclick(GameObject button)
	{
		StartCoroutine(buttons_onclick_state(button));
	}
	IEnumerator buttons_onclick_state(GameObject button)
	{
		button.transform.localScale = new Vector3(0.8f,0.8f,1);
		
		// Waiting one frame lets the 0.8 scale show before the action runs.
		yield return null;
		
		// Each name is tested with its own if, so every branch whose name matches runs. Navigation
		// buttons show an interstitial ad first.
		if(button.name.Equals("Button_menu") || button.name.Equals("Button_grid") || button.name.Equals("Button_save") || button.name.Equals("Button_new") || button.name.Equals("Button_back"))
			admob.admob_ShowInterstitial();

		if(button.name.Equals("Button_move")){
			app.mode = app.Mode_Move;
			setButtonState();
		}
		if(button.name.Equals("Button_rotate")){
			app.mode = app.Mode_Rotate;
			setButtonState();
		}
		if(button.name.Equals("Button_color")) panelColor.SetActive(!panelColor.activeSelf);
		
		if(button.name.Equals("Button_delete")) sCubes.delete_lastCube();
		
		// The text after color_ is compared with app.cubeColor as text. For color_3 against
		// 3f.ToString(), which is "3", nothing changes, but the panel still closes. Only the last
		// character is parsed as the new color.
		if(button.name.Length > 6 && button.name.StartsWith("color_"))
		{
			string color = button.name.Substring(6);
			if(!color.Equals(app.cubeColor.ToString()))
			{
				buttonColor.transform.GetChild(0).GetComponent<UISprite>().color =  button.transform.GetChild(0).GetComponent<UISprite>().color;
				app.cubeColor = float.Parse(button.name.Substring(button.name.Length - 1));//最後一個字
			}
			for(int i=0;i<scrollGrid.transform.childCount;i++) Destroy(scrollGrid.transform.GetChild(i).gameObject);
			panelColor.SetActive(false);
		}
		if(button.name.Equals("Button_edit"))
		{
			app.mode = app.Mode_Edit;
			
			setButtonState();

			sCamera.setRotate(90,float.NaN);
		}
		if(button.name.Equals("Button_run"))
		{
			app.mode_isRunning = true;
			
			app.cubeDown_LastTime = Time.time - 1.5f;
			app.mode = app.Mode_Move;
			
			// On the first run of a new design, a yyyyMMddHHmmss key is built from the local clock
			// and the design is saved under it. Later runs reuse the key and do not save.
			if(key_scene_value.Length == 0)
			{
				key_scene_value = DateTime.Now.ToString("yyyyMMddHHmmss");
				sCubes.saveData(app.dataPath + key_scene_value,true,true);
			}
			sCubes.run();
			setPanelState(PanelState.Running);
			setButtonState();
		}
		if(button.name.Equals("Button_grid")) setPanelState(PanelState.Grid);
		
		if(button.name.Equals("Button_save"))
		{
			// Save reuses the current key, so repeated saves overwrite one file. Only a design
			// with no key gets a new timestamp.
			if(key_scene_value.Length == 0) key_scene_value = DateTime.Now.ToString("yyyyMMddHHmmss");
			sCubes.saveData(app.dataPath + key_scene_value,true,true);
		}
		// Resets mode, layout and camera, and clears key_scene_value so the next run or save
		// writes a new file instead of overwriting the loaded design.
		if(button.name.Equals("Button_new"))
		{
			app.mode = app.Mode_Move;
			
			setPanelState(PanelState.Normal);
			setButtonState();

			sCamera.setRotate(90,float.NaN);
			
			key_scene_value = String.Empty;
			sCubes.newDesign();
		}
		if(button.name.Equals("Button_back"))
		{
			// The working copy is written before switching to scene 0, because OnApplicationQuit
			// does not fire on a scene change.
			saveGame();
			Application.LoadLevel(0);
		}
		if(button.name.Equals("Button_quit")) Application.Quit();
		
		if(button.name.Equals("Button_grid_back"))
		{
			setPanelState(PanelState.Normal);
			setButtonState();
		}
			
		// Any button other than Button_menu closes an open menu.
		if(button.name.Equals("Button_menu")) panelMenu.SetActive(!panelMenu.activeSelf);
		else if(panelMenu.activeSelf) panelMenu.SetActive(false);
		
		yield return new WaitForSeconds(0.1f);
		
		button.transform.localScale = new Vector3(1,1,1);
	}

	/**
	 * 載入/讀取存檔關卡
	 */
	public void scene_onclick(GameObject source,String key)
	{
		// Tapping a list item only reveals its hidden delete and load buttons. Those buttons pass
		// the same key back here to act on it.
		if(source.name.Equals("griditem"))
		{
			for(int i=0;i<source.transform.childCount;i++)
			{
				if(source.transform.GetChild(i).name.Equals("Button_deletescene") || source.transform.GetChild(i).name.Equals("Button_loadscene"))
					source.transform.GetChild(i).gameObject.SetActive(true);
			}
		}
		if(source.name.Equals("Button_deletescene"))
		{
			// Deleting removes both the png thumbnail and the data file for the key, then hides
			// the whole item without rebuilding the list.
			if(key.Length == 0) return;
			
			File.Delete(app.dataPath + key + ".png");
			File.Delete(app.dataPath + key + "dat.dat");
			
			source.transform.parent.gameObject.SetActive(false);
		}
		if(source.name.Equals("Button_loadscene"))
		{
			if(key.Length == 0) return;
			
			key_scene_value = key;
			// Clears the current cubes before loading, and makes the loaded key current so later
			// saves overwrite that design.
			sCubes.newDesign();
			sCubes.loadData(app.loadData(app.dataPath + key + "dat.dat"));
			app.mode = app.Mode_Move;
			
			setPanelState(PanelState.Normal);
			setButtonState();
		}
	}

	/// <summary>
	/// Textures made with new Texture2D are not freed along with their GameObjects, so the old
	/// thumbnails are destroyed before the items.
	/// </summary>
	void loadScrollView()
	{
		foreach(UITexture t in scrollGrid.GetComponentsInChildren<UITexture>()) Destroy(t.mainTexture);
		for(int i=scrollGrid.transform.childCount-1;i>=0;i--) Destroy(scrollGrid.transform.GetChild(i).gameObject);
		
		//讀取filelist
		string[] files = Directory.GetFiles(app.dataPath,"*.png");
		int row = 0;
		int col = 0,pCol = 0;
		GameObject goParent = null;
		
		for(int i=0;i<files.Length;i++)
		{
			// A saved design is a png whose name ends in a 14-character key plus ".png", which is
			// 18 characters from the end. Shorter names, and keys that do not start with 20, are
			// skipped and do not advance row.
			if(files[i].Length < 18) continue;
			string key = files[i].Substring(files[i].Length - 18,14);//key=yyyyMMddHHmmss
			if(!key.StartsWith("20")) continue;

			// Items fill columns of three. row 4 gives pCol 1 and col 1: its parent was made at
			// row 3 at x 150, and the item sits at y -200.
			pCol = row/3;
			col = row%3;

			//create
			if(col == 0)
			{
				goParent = new GameObject("itemParent");
				goParent.transform.parent = scrollGrid.transform;
				goParent.transform.localPosition = new Vector3(150 * pCol,0,0);
				goParent.transform.localScale = Vector3.one;
			}
			
			GameObject item = Instantiate(prefab_scrollviewitem) as GameObject;//instance
			item.transform.parent = goParent.transform;
			item.name = "griditem";
			item.transform.localPosition = new Vector3(20, -200 * col,0);
			item.transform.localRotation = Quaternion.identity;
			item.transform.localScale = Vector3.one;
			item.GetComponentInChildren<UILabel>().text = key;
			
			// item and key are declared inside the loop, so each lambda keeps its own entry's
			// values.
			EventDelegate.Add(item.GetComponent<UIButton>().onClick,() =>{
				scene_onclick(item,key);
			});
			
			for(int j=0;j<item.transform.childCount;j++)
			{
				Transform child = item.transform.GetChild(j);
				if(child.name.Equals("Button_deletescene"))
				{
					EventDelegate.Add(child.GetComponent<UIButton>().onClick,() =>{
						scene_onclick(child.gameObject,key);//實際存取
					});
					child.gameObject.SetActive(false);
				}
				if(child.name.Equals("Button_loadscene"))
				{
					EventDelegate.Add(child.GetComponent<UIButton>().onClick,() =>{
						scene_onclick(child.gameObject,key);//實際存取
					});
					child.gameObject.SetActive(false);
				}
			}
			
			//load image
			UITexture texture = item.GetComponentInChildren<UITexture>();
			// LoadImage resizes the texture to the png's own size, so the widget size is only the
			// starting size.
			Texture2D image = new Texture2D((int)texture.localSize.x,(int)texture.localSize.y);
			image.LoadImage(File.ReadAllBytes(files[i]));
			texture.mainTexture = image;
			
			row++;
		}
	}

	void saveGame()
	{
		// Stores the current key in player data and writes the cubes to the temp file that Start
		// reads back.
		app.playerSaveData<String>(key_scene, key_scene_value);
		
		sCubes.saveData(app.dataPath + key_scene_temp,false,true);
	}

	void OnApplicationPause()
	{
		// Saves on pause only once more than three seconds of play have passed.
		if(Time.time > 3) saveGame();
	}

	void OnApplicationQuit()
	{
		saveGame();
	}
	
	/**
	 * 螢幕鎖定
	 */
	void OnEnable()
	{
		// Keeps the screen awake while this component is enabled, and restores the system setting
		// when it is disabled.
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
	}
	void OnDisable()
	{
		Screen.sleepTimeout = SleepTimeout.SystemSetting;
	}
}
