/*
 * Runs the level-play scene. It opens on a grid built from app.levels, loads the chosen level's
 * float data and thumbnail through WWW from app.levelsPath, and lets the player place cubes and
 * run the simulation. Buttons are handled by GameObject name in one coroutine. When a run settles,
 * verifyWin decides the result. A win adds the level name to app.winLevels, which is saved and
 * drives the checkmarks in the grid. Two context-menu commands save and load a level under
 * saveKey.
 */
using UnityEngine;
using System.Collections;
using System.IO;
using System;

public class script_level_gui : MonoBehaviour
{
	//廣告
	private AdMobPlugin admob;

	public GameObject panelTop;
	public GameObject panelMenu;
	public GameObject panelEdit;
	public GameObject panelColor;
	public GameObject panelWin;
	public GameObject panelWinLabel;
	public GameObject panelGrid;

	public GameObject cubes;
	public GameObject buttonColor;

	public GameObject scrollView;
	public GameObject scrollGrid;
	public GameObject prefab_scrollviewitem;//item

	private script_cubes sCubes;
	private script_camera sCamera;

	private Touch touch;
	private Ray ray;
	private RaycastHit hit;
	private bool ishit;
	
	//關卡存儲 editor 內使用
	public String saveKey;//請設定所要存的key，儲存在開發目錄Resources/Data/levels/下
	
	//遊戲關卡存取
	private String key_winlevels = "winlevels";

	void Awake()
	{
		//廣告
		admob = GetComponent<AdMobPlugin>();
		
		sCubes = cubes.GetComponent<script_cubes>();
		sCamera = Camera.main.GetComponent<script_camera>();
		
		if(app.isSound) audio.Play();
	}

	/// <summary>
	/// Runs through Invoke after a UI touch. Control comes back only while the top panel shows.
	/// </summary>
	void enableControl()
	{
		if(panelTop.activeSelf) app.enableControl = true;
	}

	void Start()
	{
		// The scene opens on the level list, and nothing loads until a level is picked.
		setPanelState(PanelState.Grid);
	}

	/// <summary>
	/// The coroutine only starts the load, so the layout switches to Normal before the data
	/// arrives. With an empty app.loadLevelName, the current cubes stay.
	/// </summary>
	void loadLevel()
	{
		if(app.loadLevelName.Length > 0)
			StartCoroutine(loadLeveldat(app.loadLevelName));

		app.mode = app.Mode_Move;
		
		setPanelState(PanelState.Normal);
		setButtonState();
	}
	IEnumerator loadLeveldat(string levelName)
	{
		// Clears the cubes, then waits one frame before fetching the new data.
		sCubes.newLevel();
		
		yield return null;
		
		WWW bundle = new WWW(app.levelsPath + levelName + "dat.dat");
		yield return bundle;
		
		using(Stream s = new MemoryStream(bundle.bytes))
		{
			BinaryReader brd = new BinaryReader(s,System.Text.Encoding.UTF8);
			// The file is a flat run of 4-byte floats read in order until the stream ends, so a
			// 48-byte file gives 12 values.
			float[] data = new float[brd.BaseStream.Length/4];
			
			int i =0;
			while(brd.BaseStream.Length > brd.BaseStream.Position)
			{
				data[i] = brd.ReadSingle();
				i++;
			}
			
			brd.Close();
			s.Close();
			
			sCubes.loadLevelData(data);
		}
		
		bundle.Dispose();
	}

	void Update()
	{
		if(app.enableControl && UICamera.touchCount > 0)
		{
			// A touch on a widget pauses scene control for 0.2 s.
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
			//如果時間過了，方塊還沒掉下來並且沒有碰到Win
			if(Time.time - app.cubeDown_LastTime > 2)
			{
				app.mode_isRunning = false;
				
				setButtonState();
				
				if(sCubes.verifyWin())
				{
					// Names are stored as <name>, so a check for one name cannot match part of
					// another: <1><12> does not contain <2>. A name already present is not added
					// again.
					if(!app.winLevels.Contains("<" + app.loadLevelName + ">"))
					{
						app.winLevels = app.winLevels + "<" + app.loadLevelName + ">";
						app.playerSaveData<String>(key_winlevels,app.winLevels);
					}
					//win
					panelWinLabel.GetComponent<UILabel>().text = Localization.Get("level_win");
				}else{
					//lose
					panelWinLabel.GetComponent<UILabel>().text = Localization.Get("level_lose");
				}
				
				setPanelState(PanelState.Win);
			}
		}
	}

	enum PanelState{
		Normal,Running,Win,Grid
	};
	/// <summary>
	/// Control is on only for Normal and Running. Grid rebuilds the level list each time it opens.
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
	/// Highlights the active mode button and the run button by swapping sprites, finding each
	/// button by its child name.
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

	public void buttons_onclick(GameObject button)
	{
		StartCoroutine(buttons_onclick_state(button));
	}
	/// <summary>
	/// Shrinks the button for one frame, runs every branch whose name matches (navigation buttons
	/// show an interstitial first), then restores the scale after 0.1 s.
	/// </summary>
	IEnumerator buttons_onclick_state(GameObject button)
	{
		button.transform.localScale = new Vector3(0.8f,0.8f,1);
		
		yield return null;
		
		if(button.name.Equals("Button_menu") || button.name.Equals("Button_levels") || button.name.Equals("Button_reload") || button.name.Equals("Button_next") || button.name.Equals("Button_back"))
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

		// The text after color_ is compared with app.cubeColor as text, and only the last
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
			
			sCubes.run();
			setPanelState(PanelState.Running);
			setButtonState();
		}
		// Closing the result panel returns to the Normal layout without reloading the level.
		if(button.name.Equals("Button_win_close")) {
			setPanelState(PanelState.Normal);
			setButtonState();
		}
		if(button.name.Equals("Button_levels")) setPanelState(PanelState.Grid);

		if(button.name.Equals("Button_reload")) loadLevel();
		
		if(button.name.Equals("Button_next"))
		{
			// Finds the current level's index in app.levels. It loads the next level, or shows the
			// grid after the last one, and does nothing for a name not in the list.
			for(int i=0;i<app.levels.Length;i++)
			{
				if(app.levels[i].Equals(app.loadLevelName))
				{
					if(i+1 < app.levels.Length)
					{
						app.loadLevelName = app.levels[i + 1];
						loadLevel();
					}
					else setPanelState(PanelState.Grid);
					break;
				}
			}
		}
		
		if(button.name.Equals("Button_back")) Application.LoadLevel(0);
		if(button.name.Equals("Button_quit")) Application.Quit();
		
		if(button.name.Equals("Button_grid_back")) Application.LoadLevel(0);

		if(button.name.Equals("Button_menu")) panelMenu.SetActive(!panelMenu.activeSelf);
		else if(panelMenu.activeSelf) panelMenu.SetActive(false);

		yield return new WaitForSeconds(0.1f);
		
		button.transform.localScale = new Vector3(1,1,1);
	}
	
	/**
	 * 遊戲關卡選取畫面
	 */
	public void level_onclick(GameObject source)
	{
		// Each grid item is named after its level, so its name is the level to load.
		app.loadLevelName = source.name;
		loadLevel();
	}

	void loadScrollView()
	{
		// Thumbnails made at runtime are destroyed before their items. The checkmark texture is
		// skipped because loadLevelpng does not create it.
		foreach(UITexture t in scrollGrid.GetComponentsInChildren<UITexture>()) if(!t.name.Equals("Texture_checkmark")) Destroy(t.mainTexture);
		for(int i=scrollGrid.transform.childCount-1;i>=0;i--) Destroy(scrollGrid.transform.GetChild(i).gameObject);
		
		int col = 0,pCol = 0;
		GameObject goParent = null;

		for(int i=0;i<app.levels.Length;i++)
		{
			// Three items per column: level index 7 gives pCol 2 and col 1, so its parent sits at
			// x 300 and the item at y -200.
			pCol = i/3;
			col = i%3;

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
			item.name = app.levels[i];
			item.transform.localPosition = new Vector3(20, -200 * col,0);
			item.transform.localRotation = Quaternion.identity;
			item.transform.localScale = Vector3.one;
			
			EventDelegate.Add(item.GetComponent<UIButton>().onClick,() =>{
				level_onclick(item);
			});

			// Each thumbnail loads in its own coroutine, so the list shows before the images
			// arrive.
			StartCoroutine(loadLevelpng(app.levelsPath + app.levels[i] + ".png",item));
		}
	}
	IEnumerator loadLevelpng(string path,GameObject item)
	{
		WWW bundle = new WWW(path);
		
		yield return bundle;
		
		UITexture texture = item.GetComponentInChildren<UITexture>();
		Texture2D image = new Texture2D((int)texture.localSize.x,(int)texture.localSize.y);
		image.LoadImage(bundle.bytes);
		texture.mainTexture = image;
		
		bundle.Dispose();

		//有通關則打勾check_mark
		if(app.winLevels.IndexOf("<" + item.name + ">") >= 0)
		{
			for(int j=0;j<item.transform.childCount;j++)
			{
				if(item.transform.GetChild(j).name.Equals("Texture_checkmark"))
				{
					item.transform.GetChild(j).gameObject.SetActive(true);
					break;
				}
			}
		}
	}

	/**
	 * 讓大家玩的關卡存檔
	 */
	[ContextMenu("Save Scene")]
	public void saveScene()
	{
		// Runs from the component's context menu, and an empty saveKey does nothing. The path
		// drops the first seven characters of app.levelsPath and adds the key.
		if(saveKey.Length > 0)
		{
			sCubes.saveLevelData(app.levelsPath.Substring(7) + saveKey,true);
			print("OK save scene:" + saveKey);
		}
	}
	
	[ContextMenu("Load Scene")]
	public void loadScene()
	{
		if(saveKey.Length > 0)
		{
			// Setting app.loadLevelName means a won run records saveKey in app.winLevels.
			app.loadLevelName = saveKey;
			StartCoroutine(_loadScene());
		}
	}
	private IEnumerator _loadScene()
	{
		sCubes.newLevel();
		
		yield return null;
		
		// Reads through app.loadData from the same trimmed path that saveScene writes to.
		sCubes.loadLevelData(app.loadData(app.levelsPath.Substring(7) + saveKey + "dat.dat"));
		
		print("OK load scene:" + saveKey);
	}

	/**
	 * 螢幕鎖定
	 */
	void OnEnable()
	{
		// Keeps the screen awake while enabled, and restores the system setting when disabled.
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
	}
	void OnDisable()
	{
		Screen.sleepTimeout = SleepTimeout.SystemSetting;
	}
}
