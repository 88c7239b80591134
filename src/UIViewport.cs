using UnityEngine;
/// <summary>
/// Very simple script that ensures that the specified camera always displays only the specified set of corners.
/// Example: HUD camera that displays the entire 2D space in pixels.
/// </summary>

[AddComponentMenu("NGUI/UI/Viewport Camera")]
[RequireComponent(typeof(Camera))]
[ExecuteInEditMode]
public class UIViewport : MonoBehaviour
{
	/// <summary>
	/// Source camera.
	/// </summary>
	public Camera sourceCamera;
	
	/// <summary>
	/// Optional top-left region to used as camera bounds.
	/// </summary>
	public Transform topLeft;
	
	/// <summary>
	/// Optional bottom-right region to be used as camera bounds.
	/// </summary>
	public Transform bottomRight;
	
	/// <summary>
	/// How many screen pixels correspond to one unit of the hooked up camera.
	/// </summary>
	public float fullSize = 1.0f;

	Camera mCam;

	void Start ()
	{
		mCam = camera;
		if (sourceCamera == null) sourceCamera = Camera.main;
	}
	void LateUpdate ()
	{
		if (topLeft != null && bottomRight != null)
		{
			Vector3 tl = sourceCamera.WorldToScreenPoint(topLeft.position);
			Vector3 br = sourceCamera.WorldToScreenPoint(bottomRight.position);

			// Converts the two markers' screen pixels to the normalized 0..1 viewport rect. The y
			// origin is the bottom edge, so y comes from the bottom-right marker. Example: on
			// 800x600 with tl (100,500) and br (300,200), the rect is (0.125, 0.333, 0.25, 0.5).
			Rect rect = new Rect(tl.x / Screen.width, br.y / Screen.height,
				(br.x - tl.x) / Screen.width, (tl.y - br.y) / Screen.height);

			// Scales the orthographic size by the visible height fraction. fullSize 300 with
			// height 0.5 gives 150.
			float orthoSize = fullSize * rect.height;

			// Assigns only on change, so unchanged frames leave the camera untouched.
			if (rect != mCam.rect)
			{
				mCam.rect = rect;
			}

			if (mCam.orthographicSize != orthoSize)
			{
				mCam.orthographicSize = orthoSize;
			}
		}
	}
}
