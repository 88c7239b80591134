/*
 * Per-cube behaviour. When this cube hits another cube with app.tag_cube during a run, it moves
 * the camera to the contact, pushes the other cube forward and plays the fall sound. After 1.5 s
 * it freezes and drops its collider if it has fallen. cubeColor maps the cube's material to an
 * index into script_cubes.me.cubeMaterials.
 */
using UnityEngine;

public class script_prefabcube : MonoBehaviour {
	public Transform prevCube;

	Vector3 startPosition;

	float color = 1;

	#region
	/// <summary>
	/// It is static and shared by all cubes, so when both cubes report the same contact point, the
	/// push fires only once.
	/// </summary>
	private static Vector3 lastPoint = Vector3.zero;

	void Start () {
		if ( name.Equals(app.cubeEnd_Name) ) {
		    // Only the end cube records its start; every other cube keeps zero, so isDown compares
		    // its height with 0.
		    startPosition = transform.position;
		}
	}
	
	void Update () {	
	}
	#endregion

	#region
	void OnCollisionEnter(Collision collision)
	{
		if ( collision.gameObject.CompareTag(app.tag_cube) )
		{
			if ( (!collision.contacts[0].point.Equals(lastPoint)) && app.mode_isRunning) {
				Camera.main.GetComponent<script_camera>().setMove(collision.contacts[0].point);
				collision.rigidbody.AddForce(collision.transform.forward * 0.15f, ForceMode.Impulse);
				script_sound.me.playSoundCubeDown();
			}
			lastPoint = collision.contacts[0].point;
			if (app.mode_isRunning) {
				Invoke("disEnableCollider", 1.5f);
			}
		}
	}

	void disEnableCollider()
	{
		if ( isDown() ) {
			rigidbody.isKinematic = true;
			collider.enabled = false;
		}
	}
	#endregion

	#region
	public float cubeColor {
		get {
			// Unity instance materials carry a suffix, so names match by containment; a rescan
			// runs only when the cached index no longer matches, and no match keeps the old value.
			if ( GetComponent<MeshRenderer>().material.name.IndexOf(script_cubes.me.cubeMaterials[(int)color].name) < 0 ) {
				for (int i = 0; i < script_cubes.me.cubeMaterials.Length; i++) {
					if ( GetComponent<MeshRenderer>().material.name.IndexOf(script_cubes.me.cubeMaterials[i].name) >= 0 ) {
						color = i;
						break;
					}
				}
			}
			return color;
		}
		set {
			color = value;
			GetComponent<MeshRenderer>().material = script_cubes.me.cubeMaterials[(int)color];
		}
	}
	#endregion

	#region
	public bool isDown()
	{
		// A start y of 0.5 and a current y of 0.44 gives a drop of 0.06, so this returns true.
		return startPosition.y - transform.position.y > 0.05f;
	}
	#endregion
}
