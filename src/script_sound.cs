/*
 * Global sound player: Awake publishes this instance as me, and both play methods route through
 * playSound, which plays a one-shot clip at the origin only when app.isSound is on.
 */
using UnityEngine;

public class script_sound : MonoBehaviour {
	public static script_sound me;
	
	public AudioClip sound_back1;
	public AudioClip sound_cubedown;
	

	void Awake () {
		me = this;
	}

	public void playSoundBack1(){
		playSound(sound_back1, 0.6f);
	}

	public void playSoundCubeDown(){
		playSound(sound_cubedown, 1f);
	}

	void playSound(AudioClip source, float volume)
	{
		if (app.isSound) {
			// PlayClipAtPoint makes a temporary AudioSource per clip, so once 18 or more exist,
			// new clips are skipped.
			if ( FindObjectsOfType(typeof(AudioSource)).Length < 18 )
			{
				AudioSource.PlayClipAtPoint(source, Vector3.zero, volume);
			}
		}
	}
	
}
