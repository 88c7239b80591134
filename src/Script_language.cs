/*
 * Sets Localization.language at Start from the device language, which is the Locale code on
 * Android and Unity's SystemLanguage name on other platforms.
 */
using UnityEngine;

public class Script_language : MonoBehaviour {

	public const string language_Chinese = "zh"; //简体中文
	public const string language_English = "en";

	public static Script_language me = null;
	public string getDisplayLanguage()
	{

		string fullLanguage;
 
		if(Application.platform == RuntimePlatform.Android){

	 

			using (var actClass = new AndroidJavaClass("java.util.Locale")){

		
			
				using(AndroidJavaObject locale = actClass.CallStatic<AndroidJavaObject>("getDefault")){
		
					fullLanguage = locale.Call<string>("getLanguage");

	 

					
				}
		
			}
			
		}else{
		
			fullLanguage = Application.systemLanguage.ToString();
		
		}
		 
		 
		
		return fullLanguage;
	}

	/// <summary>
	/// Publishes this instance through the static field me.
	/// </summary>
	void Awake(){
		me = this;
	}

	// Use this for initialization
	void Start () {


		string l = getDisplayLanguage ();


		// The two checks cover both forms, "zh" from Android and "Chinese" elsewhere; any other
		// value, such as "ChineseSimplified" or "French", selects English.
		if(l.Equals(language_Chinese) || l.Equals("Chinese")){

			Localization.language = language_Chinese;
			
		}else{

			Localization.language = language_English;

		}

	
	}
	void load(){
	}
}
