/*
 * Copies this object's movement limits onto the main camera's script_camera at Start. The defaults
 * are 1 to 19 on X and on Z.
 */
using UnityEngine;

public class script_ground : MonoBehaviour
{
	public float moveXMin = 1;
	public float moveXMax = 19;
	public float moveZMin = 1;
	public float moveZMax = 19;

	void Start()
	{
		script_camera sCam = Camera.main.GetComponent<script_camera>();
		sCam.moveXMin = moveXMin;
		sCam.moveXMax = moveXMax;
		sCam.moveZMin = moveZMin;
		sCam.moveZMax = moveZMax;
	}
	
	void Update()
	{
		
	}
}
