/*
 * Each frame, draws a rectangle just in front of the main camera with four LineRenderers joined
 * end to end. Its corners sit at 20 and 80 percent of the screen width and height.
 */
using UnityEngine;

public class script_lineborder : MonoBehaviour
{
	public LineRenderer left;
	public LineRenderer top;
	public LineRenderer right;
	public LineRenderer bottom;
	
	private Camera cam;
	private Vector3 p0,p1,p2,p3;

	void Start()
	{
		cam = Camera.main;
	}

	void Update()
	{
		if(gameObject.activeSelf)
		{
			// p0 is bottom-left, p1 top-left, p2 top-right and p3 bottom-right, all 0.5 units from
			// the camera. On a 1000x500 screen they fall at pixels (200,100), (200,400), (800,400)
			// and (800,100).
			p0 = cam.ScreenToWorldPoint(new Vector3(cam.pixelWidth * 0.2f,cam.pixelHeight * 0.2f,0.5f));
			p1 = cam.ScreenToWorldPoint(new Vector3(cam.pixelWidth * 0.2f,cam.pixelHeight * 0.8f,0.5f));
			p2 = cam.ScreenToWorldPoint(new Vector3(cam.pixelWidth * 0.8f,cam.pixelHeight * 0.8f,0.5f));
			p3 = cam.ScreenToWorldPoint(new Vector3(cam.pixelWidth * 0.8f,cam.pixelHeight * 0.2f,0.5f));

			left.SetPosition(0,p0);
			left.SetPosition(1,p1);
			
			top.SetPosition(0,p1);
			top.SetPosition(1,p2);
			
			right.SetPosition(0,p2);
			right.SetPosition(1,p3);
			
			bottom.SetPosition(0,p3);
			bottom.SetPosition(1,p0);
		}
	}
}
