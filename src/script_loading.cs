/*
 * Shows a loading screen while app.loadSceneName loads in the background, counting a displayed
 * step from 0 to 10 and sliding one numbered child cube per step. Start runs a coroutine that
 * holds scene activation back and turns load progress into toProgress. FixedUpdate moves
 * displayProgress toward that target, or on by one step per second when it is not behind, and
 * animates the current child. The scene may activate only once step 10's slide has ended, and
 * OnDestroy clears the scene name.
 */
using UnityEngine;
using System.Collections;

public class script_loading : MonoBehaviour {
	AsyncOperation async;

	int displayProgress = 0;
	int toProgress = 0;

	Transform child = null;

	Vector3 moveFrom;
	Vector3 moveTo;
	Vector3 moveTemp;
	Quaternion rotateFrom;
	Quaternion rotateTo;
	Quaternion rotateTemp;

	float lastTime = 0;

	#region
	void Start () {
		displayProgress = 0;
		lastTime = Time.time;
		StartCoroutine(loadScene());
	}
	
	IEnumerator loadScene()
	{
		toProgress = 0;
		async = Application.LoadLevelAsync(app.loadSceneName);
		async.allowSceneActivation = false;
		// With allowSceneActivation false, Unity stops progress at 0.9, so the loop ends there
		// instead of waiting for isDone.
		while (!async.isDone && async.progress < 0.9f )
		{
			// A progress of 0.47 gives toProgress 4, so this loop never sets more than 8.
			toProgress = (int)(async.progress * 10);
			yield return null;
		}
		
		toProgress = 10;
	}

	float childUpdate = 2;
	void SetLoadingPercentage(int progress)
	{
		// The child is named after the step, e.g. "3"; only its first call turns on physics and
		// starts the slide, since later calls find isKinematic already false.
		child = transform.FindChild(progress.ToString());
		if (child.rigidbody.isKinematic)
		{
			child.rigidbody.isKinematic = false;
			moveFrom = moveTo = child.localPosition;
			moveTo.x += 0.12f;
			moveTo.y -= 0.08f;
			rotateFrom = Quaternion.Euler(0,90,0);
			rotateTo = Quaternion.Euler(90,90,0);
			childUpdate = 0;
			script_sound.me.playSoundCubeDown();
		}
	}
	
	void FixedUpdate () {
		if (childUpdate <= 1)
		{
			moveTemp   = Vector3.Lerp(moveFrom, moveTo, childUpdate);
			rotateTemp = Quaternion.Slerp(rotateFrom, rotateTo, childUpdate);
			child.localPosition = moveTemp;
			child.localRotation = rotateTemp;
			// At 10 per second the slide takes about 0.1 s; childUpdate starts at 2, so nothing
			// animates before step 1.
			childUpdate += 10f * Time.deltaTime;
		}
		else
		{
			if (displayProgress < toProgress) {
				displayProgress++;
			} else {
				if (displayProgress < 10) {
					// If loading lags, the display still advances one step per second and can
					// reach 10 before loading is ready.
					if (Time.time - lastTime > 1f) {
						displayProgress++;
						lastTime = Time.time;
					}
				}
			}
			if (displayProgress >= 1 && displayProgress <= 10) {
				SetLoadingPercentage(displayProgress);
			}
			if (displayProgress == 10) {
				// The first call for step 10 just reset childUpdate to 0, so activation waits for
				// the tenth cube's slide to finish.
				if (childUpdate > 1) {
					async.allowSceneActivation = true;
				}
			}
		}

	}

	#endregion

	void OnDestroy()
	{
		app.loadSceneName = string.Empty;
	}
}
