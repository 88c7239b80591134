/*
 * Shows a paged help overlay of images once per bundleVersion, comparing it with the version
 * stored in PlayerPrefs. Start caches the texture and label children, then either shows the first
 * page and stores the version, or hides itself if the version was already seen or there are no
 * images. Each next click raises the index, and showImage updates the image, page counter and
 * localized note, hiding the overlay once the index passes the last image.
 */
using UnityEngine;
using System.Collections;

public class script_newv_help : MonoBehaviour {
	
	public string bundleVersion;
	
	public Texture[] images;
	
	UITexture imageShow;
	int imageIndex;
	
	UILabel label_page;
	UILabel label_note;

	string key_newv_help = "new_ver_help";

	#region
	void Start () {
		imageShow = transform.FindChild("Texture_imageShow").GetComponent<UITexture>();
		label_page = transform.FindChild("Label_page").GetComponent<UILabel>();
		label_note = transform.FindChild("Label_note").GetComponent<UILabel>();
		if ( PlayerPrefs.GetString(key_newv_help) != bundleVersion && images.Length > 0 ) {
			imageIndex = 0;
			showImage(imageIndex);
			// The version is stored as soon as page one appears, so closing early still counts as
			// seen.
			PlayerPrefs.SetString(key_newv_help, bundleVersion);
			PlayerPrefs.Save();
		} else {
			gameObject.SetActive(false);
		}
	}
	
	void Update () {}
	#endregion
	
	public void buttons_onclick(GameObject button){
		StartCoroutine(buttons_onclick_state(button));
	}
	
	IEnumerator buttons_onclick_state(GameObject button){
		button.transform.localScale = new Vector3(0.8f, 0.8f, 1);
		yield return null;
		if (button.name.Equals("Button_newv_next")) {
			imageIndex++;
			showImage(imageIndex);
		}
		yield return new WaitForSeconds(0.1f);
		button.transform.localScale = new Vector3(1, 1, 1);
	}

	void showImage(int index)
	{
		// With 3 images, next on page 3 makes the index 3 and the overlay hides.
		if (imageIndex < images.Length)
		{
			imageShow.mainTexture = images[index];
			imageShow.width  = images[index].width;
			imageShow.height = images[index].height;
			// Index 0 of 3 shows "1 / 3" with the note key "newv_help_0".
			label_page.text = ( index + 1 ).ToString() + " / " + images.Length.ToString();
			label_note.text = Localization.Get("newv_help_" + index.ToString());
		} else
		if (index >= images.Length) {
			gameObject.SetActive(false);
		}
	}

	[ContextMenu("clear newv help")]
	public void clearNewV()
	{
		// Without the key, Start shows the help again.
		PlayerPrefs.DeleteKey(key_newv_help);
	}
	
}
