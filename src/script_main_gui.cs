/*
 * Main menu controller. Start restores the sound and won-level settings through app, updates the
 * sound icon and creates app.dataPath if it is missing. A button click shrinks the button, acts on
 * its name a frame later (load a scene, show or hide help, toggle and save sound, quit) and
 * restores its scale after 0.1 s. The sound flag is saved on quit and on pauses after the first 3
 * seconds, and the screen stays awake while this object is enabled.
 */
using UnityEngine;
using System.Collections;
using System.IO;

public class script_main_gui : MonoBehaviour {
	public GameObject buttonSound;
	public GameObject layoutHelp;

	string key_sound = "sound";
	string key_winlevels = "winlevels";

	#region
	void Start () {
		app.isSound = app.playerLoadData(key_sound, true);
		app.winLevels = app.playerLoadData(key_winlevels, string.Empty);
		button_sound_Update();
		if (!Directory.Exists(app.dataPath)) {
			Directory.CreateDirectory(app.dataPath);
		}
	}

	void Update () {
	
	}
	#endregion

	public void buttons_onclick(GameObject button){
		StartCoroutine(buttons_onclick_state(button));
	}

	IEnumerator buttons_onclick_state(GameObject button){
		button.transform.localScale = new Vector3(0.8f, 0.8f, 1);
		// Waiting one frame lets the shrunken scale render before the action runs.
		yield return null;
		// Each name is tested in turn; a button matching none only gets the press animation.
		if (button.name.Equals("Button_design")) {
			Application.LoadLevel("scene_design");
		}
		if (button.name.Equals("Button_levels")) {
			Application.LoadLevel("scene_level");
		}
		if (button.name.Equals("Button_help")) {
			layoutHelp.SetActive(true);
		}
		if (button.name.Equals("Button_help_back")) {
			layoutHelp.SetActive(false);
		}
		if (button.name.Equals("Button_sound")) {
			app.isSound = !app.isSound;
			button_sound_Update();
			saveGame();
		}
		if (button.name.Equals("Button_quitgame")) {
			Application.Quit();
		}
		yield return new WaitForSeconds(0.1f);
		button.transform.localScale = new Vector3(1, 1, 1);
	}

	void button_sound_Update()
	{
		buttonSound.GetComponent<UISprite>().spriteName = app.isSound ? "music" : "music2";
	}

	#region
	void saveGame()
	{
		app.playerSaveData(key_sound, app.isSound);
	}

	void OnApplicationPause()
	{
		// A pause within the first 3 seconds saves nothing.
		if (Time.time > 3) {		// run time
			saveGame();
		}
	}

	void OnApplicationQuit()
	{
		saveGame();
	}
	#endregion

	#region
	void OnEnable() {
		// OnDisable puts back the system sleep setting.
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
	}
	
	void OnDisable() {
		Screen.sleepTimeout = SleepTimeout.SystemSetting;
	}

	[ContextMenu("clear all data")]
	public void clearAllData()
	{
		// Deletes every PlayerPrefs key and every file directly inside app.dataPath; subfolders
		// are left untouched.
		PlayerPrefs.DeleteAll();
		string[] files = Directory.GetFiles(app.dataPath);
		foreach (string file in files)
		{
			File.Delete(file);
		}
	}
	#endregion
}
