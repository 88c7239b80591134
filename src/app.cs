/*
 * Shared static state and helpers for the game: values passed between scenes and scripts (the
 * scene to load, the play mode, control flags), fixed object names, throttled lookups of the main
 * camera's view edges, storage paths, and persistence helpers. Values are stored either in
 * PlayerPrefs as XML or in files as raw floats, and a camera view can be captured to a PNG.
 * loadScene stores its target in loadSceneName and then opens scene_loading.
 */
using System.IO;
using System.Xml.Serialization;
using UnityEngine; 

public class app {

	/// <summary>
	/// 将要加载的场景名称
	/// </summary>
	public static string loadSceneName = string.Empty;

	public static int mode = 0;


	public static bool mode_isRunning = false;

	public static float cubeDown_LastTime;
	

	public static string loadLevelName = string.Empty;

	public static string[] levels = {

		"9",
		"10",
		"11",
		"0",
		"1",
		"2",
		"3",
		"4",
		"5",
		"6",
		"7",
		"8"

	};

	/// <summary>
	/// 通关名称
	/// </summary>
	public static string winLevels = string.Empty;

	public static bool isSound = true;


	/*
	 *	查看关卡模式
	 * */
	public static int Mode_Edit = 16;

	/**
	 * 游戏模式
	 * */
	public static int Mode_Move = 1;
	public static int Mode_Rotate = 2;




	/// <summary>
	/// 方块颜色亮度
	/// </summary>
	public static float cubeColor = 1f;

	public static string ground_Name = "ground";

	public static string cube_Name = "cube";

	public static string cube_ground_Name = "cube_ground";

	public static string cubeStart_Name = "cube_start";
	public static string cubeEnd_Name = "cube_end";
	

	public static string tag_cube = "cube";

	public static string layer_ground = "Ground";



	/// <summary>
	/// Each getter caches one world-space edge of the main camera's view and recomputes it only
	/// when more than offset (0.1 s) has passed since its last refresh. The timestamps start at -1,
	/// so the first call always computes.
	/// </summary>
	public static class cameraView{

		static float v_left = 0f;

		static float v_top = 0f;

		static float v_right = 0f;

		static float v_bottom = 0f;


		static float t_left = -1f;
		static float t_top = -1f;
		static float t_right = -1f;
		static float t_bottom = -1f;

		static float offset = .1f;


		public static float getLeft(Vector3 objPosition){

			if(Time.time-t_left > offset){

				t_left = Time.time;

				// The viewport depth passed is the object's y minus the camera's y. The x of
				// viewport corner (0,0) gives the left edge; getRight uses corner (1,0) for the
				// right edge.
				v_left = Camera.main.ViewportToWorldPoint(new Vector3(0f,0f, objPosition.y - Camera.main.transform.position.y)).x;

			}

			return v_left;
		}


		public static float getTop(Vector3 objPosition){

			if(Time.time-t_top > offset){
				
				t_top = Time.time;

				v_top = Camera.main.ViewportToWorldPoint(new Vector3(0f,1f,objPosition.y - Camera.main.transform.position.y)).z;

			}

			return v_top;
		}


		public static float getRight(Vector3 objPosition){

			if(Time.time-t_right> offset){
				
				t_right = Time.time;

				v_right = Camera.main.ViewportToWorldPoint(new Vector3(1f,0f,objPosition.y - Camera.main.transform.position.y)).x;

			}

			return v_right;
		}


		public static float getBottom(Vector3 objPosition){
			
			if(Time.time-t_bottom> offset){
				
				t_bottom = Time.time;

				// The bottom edge is read as the z of the same corner (0,0) that getLeft uses;
				// getTop reads z at corner (0,1).
				v_bottom = Camera.main.ViewportToWorldPoint(new Vector3(0f,0f,objPosition.y - Camera.main.transform.position.y)).z;

			}

			return v_bottom;
		}

	}


	/// <summary>
	/// 是否允许移动
	/// </summary>
	public static bool enableControl = true;
	 


	/// <summary>
	/// 是否支持触摸缩放
	/// </summary>
	public static bool enableTouchZoom = true;
	 


	public static Vector2 center_offset = new Vector2(-60f, 80f);




	/// <summary>
	/// On Android the jar:file URL into the package's assets folder; elsewhere the file:// URL of the StreamingAssets folder.
	/// </summary>
	public static string levelsPath = Application.platform == RuntimePlatform.Android ? "jar:file://" + Application.dataPath + "!/assets/" : "file://" + Application.streamingAssetsPath + "/";


	public static string dataPath = Application.persistentDataPath+"/data/";


	/// <summary>
	/// 加载场景工具
	/// </summary>
	/// <param name="sceneName">Scene name.</param>
	public static void loadScene(string sceneName){

		loadSceneName = sceneName;

		Application.LoadLevel ("scene_loading");
	}

	


	/// <typeparam name="T">The 1st type parameter.</typeparam>
	/// <param name="key">Key.</param>
	/// <param name="defaultValue">Default value.</param>
	public static T playerLoadData<T>(string key, T defaultValue){


		// The stored string must be XML written by playerSaveData for the same T. A missing key
		// returns defaultValue without touching PlayerPrefs.
		if(PlayerPrefs.HasKey(key) ){
			
			XmlSerializer serializer = new XmlSerializer (typeof(T));
			
			StringReader reader = new StringReader (PlayerPrefs.GetString(key) );
			
			return (T)serializer.Deserialize (reader);
			
			
		}
		
		return defaultValue;


	}

	/// <typeparam name="T">The 1st type parameter.</typeparam>
	/// <param name="key">Key.</param>
	/// <param name="source">Source.</param>
	public static void playerSaveData<T>(string key, T source){
		
		XmlSerializer serializer = new XmlSerializer (typeof(T));
		
		StringWriter writer = new StringWriter ();
		
		serializer.Serialize (writer, source);
		
		PlayerPrefs.SetString(key, writer.ToString());

		PlayerPrefs.Save ();

		
	}

	public static void ClearData(string key){

		PlayerPrefs.DeleteKey (key);

	}
	          


	public static Texture2D CaptureCamera ( Camera camera, string fileName) {
		
		// 创建一个RenderTexture对象
		
		Rect rect=camera.pixelRect;
		
		// Only 40% of the camera's pixel width and height is captured; for example, 1280x720
		// becomes 512x288. The render texture and the Texture2D share that truncated size.
		rect.width=rect.width*.4f;
		
		rect.height=rect.height*.4f;
		
		RenderTexture rt = new RenderTexture((int)rect.width, (int)rect.height, 100);
		
		// 临时设置相关相机的targetTexture为rt, 并手动渲染相关相机
		
		camera.targetTexture = rt;
		
		camera.Render();
		
		// 激活这个rt, 并从中中读取像素。
		
		RenderTexture.active = rt;
		
		Texture2D screenShot = new Texture2D((int)rect.width, (int)rect.height, TextureFormat.RGB24, false);
		
		screenShot.ReadPixels(rect, 0, 0);// 注：这个时候，它是从RenderTexture.active中读取像素
		
		screenShot.Apply();
		
		// 重置相关参数，以使用camera继续在屏幕上显示
		
		camera.targetTexture = null;
		
		RenderTexture.active = null;
		
		// The render texture is destroyed only after it has been detached as the camera target and
		// as the active texture.
		GameObject.Destroy(rt);
		
		// 最后将这些纹理数据，保存成一个png图片
		
		byte[] bytes = screenShot.EncodeToPNG();

		File.WriteAllBytes(fileName, bytes);

		return screenShot;
	}






	/// <summary>
	/// Each float is written as 4 bytes with no header or count, so the file length alone tells
	/// loadData how many values to read back. FileMode.Create overwrites any existing file.
	/// </summary>
	public static void saveData(string fileName, float[] data)
	{
		using(FileStream fs = File.Open(fileName, FileMode.Create))
		{
			BinaryWriter writer = new BinaryWriter(fs, System.Text.Encoding.UTF8);
			
		
			for(int i=0; i<data.Length; i++){
				
				writer.Write(data[i]);
				
				
			}
			
			writer.Close();
			fs.Close();
		}
	}
	
	
	
	public static float[] loadData(string fileName)
	{
		float[] data = null;
		
		if(File.Exists(fileName)){
			
			using(FileStream fs = File.Open(fileName, FileMode.Open))
			{
				
				
				
				BinaryReader reader = new BinaryReader(fs, System.Text.Encoding.UTF8);
				
				// Length/4 gives the element count; for example, a 40-byte file yields 10 floats.
				// A missing file leaves data null, and that null is returned.
				data = new float [reader.BaseStream.Length/4];
				
				int index = 0;
				while(reader.BaseStream.Length > reader.BaseStream.Position)
				{
					
					
					
					data[index] = reader.ReadSingle();
					
					index ++;
				}
				
				
				reader.Close();
				fs.Close();
			}
		}
		
		
		
		
		
		return data;
	}
	
	
}
