/*
 * Moves the attached camera from touch input and from calls by other code. setRotate starts a
 * timed turn, and setMove collects target points; FixedUpdate plays both back, turning the camera
 * around the ground point at screen center or gliding it toward the averaged points. Update
 * handles input only when app.enableControl is set: one finger pans or orbits depending on
 * app.mode, two fingers scroll near the screen edges in edit mode, and two fingers pinch to zoom.
 * centerP3 is the pivot shared by all of these, with Vector3.zero meaning no pivot was found, and
 * app.cubeDown_LastTime is a timestamp that setMove writes and FixedUpdate reads.
 */
using UnityEngine;
using System.Collections.Generic;

public class script_camera : MonoBehaviour
{
		public float distance = 6.0f;
		public float distanceMin = 1.0f;
		public float distanceMax = 15f;
		/// <summary>
		/// Pinch state: the spacing between the two fingers in pixels, and how much it changed
		/// since the last frame.
		/// </summary>
		float newDistance;
		float lastDistance;
		float deltaDistance;
		public float rotateXMin = 5.0f;
		public float rotateXMax = 90.0f;
		public float moveXMin= 1.0f;
		public float moveXMax= 19.0f;
		public float moveZMin= 1.0f;
		public float moveZMax= 19.0f;
		public float speedMove = 0.03f;
		public float speedRotate = 7f;
		public float speedZoom = 1.0f;
		/// <summary>
		/// Pivot in world space; a zero value makes orbiting and zooming do nothing.
		/// </summary>
		Vector3 centerP3;
		Vector2 centerP2;
		Touch touch;
		Ray ray;
		RaycastHit hit;	
		bool ishit;
		Vector3 rotateFrom;
		Vector3 rotateTo;
		Vector3 rotateTemp;
		/// <summary>
		/// Progress of the scripted turn from 0 to 1; any value above 1 means no turn is running.
		/// </summary>
		float toRotateTime = 2.0f;
		Vector3 moveDelta;
		Vector3 moveFrom;
		Vector3 moveTo;
		Vector3 follow_offset;
		List<Vector3> listMove = new List<Vector3>();
		float moveToTime = 2.0f;
		Vector3 updateTemp;
		Vector2 touch_lastPosition;
		float touch_lastTime;
		float touch_Y_Angle;


		public void setRotate (float toX, float toY)
		{
				rotateFrom = transform.rotation.eulerAngles;
				// NaN keeps the current angle on that axis, because object.Equals on boxed floats
				// treats NaN as equal to NaN, which == does not.
				rotateTo.x = float.Equals (toX, float.NaN) ? rotateFrom.x : toX;
				rotateTo.y = float.Equals (toY, float.NaN) ? rotateFrom.y : toY;
				rotateTo.z = rotateFrom.z;
				toRotateTime = 0.0f;
		}

		public void setMove (Vector3 point)
		{

				// A gap of more than 1.2 s since the last point starts a new batch, clearing the
				// points and both endpoints; moveToTime 2 means idle.
				if (Time.time - app.cubeDown_LastTime > 1.2f) {
						listMove.Clear ();
						moveFrom = Vector3.zero;
						moveTo = Vector3.zero;
						moveToTime = 2.0f;
				}
				listMove.Add (point);
				app.cubeDown_LastTime = Time.time;
				// Only the 10 newest points are kept for averaging.
				while (listMove.Count > 10) {
						listMove.RemoveAt (0);
				}
		}



		void Awake () {


		}


		// Use this for initialization
		void Start ()
		{


		}

	
	
	

	
	void FixedUpdate ()
	{
			// rotate # start
			if (toRotateTime <= 1) {
					// The pivot is picked once, on the first step, by a ray against any layer. If
					// it misses, the turn still runs to its end without moving the camera.
					if (toRotateTime == 0) {
							centerP3 = Vector3.zero;
							Ray ray2 = Camera.main.ScreenPointToRay (new Vector3 (Camera.main.pixelWidth / 2, Camera.main.pixelHeight / 2, 0));
							if (Physics.Raycast (ray2, out hit)) {
									centerP3 = hit.point;
							}
					}

					// For example, with speedRotate 7 and a 0.02 s step, progress grows 0.14 per
					// step, so the turn ends after about 8 steps; Lerp clamps the last overshoot
					// to 1.
					toRotateTime += speedRotate * Time.fixedDeltaTime;
					if (centerP3 != Vector3.zero) {
							rotateTemp = Vector3.Lerp (rotateFrom, rotateTo, toRotateTime);
							Quaternion qua = Quaternion.Euler (rotateTemp.x, rotateTemp.y, 0);
							transform.rotation = qua;
							// Keeps the camera distance units behind the pivot along its new
							// facing.
							transform.position = qua * new Vector3 (0.0f, 0.0f, -distance) + centerP3;
					}
			}
			// rotate # end
			// move cube # start
			if ((Time.time - app.cubeDown_LastTime < 1.5f) && listMove.Count > 0) {
			
					if (moveToTime > 1) {
							// The first pass only stores the average as a baseline. Later passes
							// average again and glide by the horizontal change between two
							// averages. For example, averages (5,0,5) then (7,2,5) give a glide of
							// (2,0,0), applied from the camera's current position.
							if (moveFrom == Vector3.zero) {
									for (int i = 0; i < listMove.Count; i++) {
											moveFrom += listMove [i];
									}
									moveFrom /= listMove.Count;
							} else {
									if (moveTo != Vector3.zero) {
											moveFrom = moveTo;
								
									}
									moveTo = Vector3.zero;
									for (int i = 0; i < listMove.Count; i++) {
											moveTo += listMove [i];
									}
									moveTo /= listMove.Count;
							
									moveDelta = moveTo - moveFrom;
									moveDelta.y = 0;
									moveToTime = 0;
									moveFrom = transform.position; 
									follow_offset  = Vector3.zero;
							}

			
					} else if (moveToTime >= 0 && moveToTime <= 1) {    
						
							// follow_offset adds any finger panning made during the glide, so the
							// tween does not pull it back.
							transform.position = moveFrom + follow_offset + Vector3.Lerp (Vector3.zero, moveDelta, moveToTime);
							// Doubling the step makes each glide last about half a second.
							moveToTime += Time.fixedDeltaTime * 2.0f;
					}

			}
			// move cube # end
	}





// Update is called once per frame
		void Update ()
		{
			if(!app.enableControl)
			return;
				
			if (Input.touchCount == 1) {
					touch = Input.GetTouch (0);

					// follow touch  #  start
					if (app.mode == app.Mode_Move) {
							// Saved so the pan can be undone if it leaves the bounds.
							centerP3 = transform.position;
							// The finger delta is scaled by camera height, so a higher camera pans
							// farther for the same swipe.
							updateTemp.Set (touch.deltaPosition.x * speedMove * transform.position.y * Time.deltaTime,
							           touch.deltaPosition.y * speedMove * transform.position.y * Time.deltaTime,
							           0);
							updateTemp = transform.position 
									- transform.rotation * updateTemp;
							updateTemp.y = transform.position.y;
							transform.position = updateTemp;
								
							ray = 
									Camera.main.ScreenPointToRay (new Vector3 ( Camera.main.pixelWidth / 2, Camera.main.pixelHeight / 2, 0));
							// The ray from screen center must hit the ground layer strictly inside
							// the move bounds, or the pan is undone.
							if (Physics.Raycast (ray, out hit, Mathf.Infinity, 1 << LayerMask.NameToLayer(app.layer_ground))) {
									if (hit.point.x > moveXMin &&
											hit.point.x < moveXMax && 
											hit.point.z > moveZMin &&
											hit.point.z < moveZMax) {
									
									} else {
											transform.position = centerP3;
									}
							} else {
									transform.position = centerP3;
							}
							

							// The allowed pan is accumulated for the glide in FixedUpdate.
							follow_offset += transform.position - centerP3;
					}
					// follow touch  #  end


					// move on touch # start
					if (app.mode == app.Mode_Rotate) {
							// At touch start the pivot becomes the ground point at screen center,
							// and the orbit radius is locked to the current distance.
							if (touch.phase == TouchPhase.Began) {
									centerP3 = Vector3.zero;
									ray = 
									Camera.main.ScreenPointToRay (new Vector3 (Camera.main.pixelWidth / 2, Camera.main.pixelHeight / 2, 0));
									if (Physics.Raycast (ray, out hit, Mathf.Infinity, 1 << LayerMask.NameToLayer(app.layer_ground))) {
											centerP3 = hit.point;
											distance = Vector3.Distance (centerP3, transform.position);
									
									}
							} else if (touch.phase == TouchPhase.Moved) {
									if (centerP3 != Vector3.zero) {
											// Vertical drag changes pitch, clamped to
											// rotateXMin..rotateXMax; horizontal drag changes yaw,
											// wrapped into one turn.
											Quaternion qua = 
									Quaternion.Euler (AngleClamp (transform.rotation.eulerAngles.x - touch.deltaPosition.y * speedRotate * Time.deltaTime, rotateXMin, rotateXMax), 
							                  AngleClamp (transform.rotation.eulerAngles.y + touch.deltaPosition.x * speedRotate * Time.deltaTime), 0);
											transform.rotation = qua;
											transform.position = qua * new Vector3 (0.0f, 0.0f, -distance) + centerP3;					
								
									}
							}
					}
					// move on touch # end


			}




			if (Input.touchCount == 2 && app.mode == app.Mode_Edit) {
					touch = Input.GetTouch (0);
					centerP2 = Input.GetTouch (0).position + app.center_offset;
			
					// The scroll direction is refreshed at most every 0.5 s, and only after the
					// touch moves more than 10 px on one axis. It is the angle from screen up,
					// signed positive to the right; a move of (20,0) gives 90.
					if (Time.time - touch_lastTime > 0.5f) {
							if (Mathf.Abs (centerP2.x - touch_lastPosition.x) > 10.0f 
						    || Mathf.Abs (centerP2.y - touch_lastPosition.y) > 10.0f) {
									touch_Y_Angle = Vector2.Angle (Vector2.up, centerP2 - touch_lastPosition);
									touch_Y_Angle *= Mathf.Sign (centerP2.x - touch_lastPosition.x);
									touch_lastPosition = centerP2;
									touch_lastTime = Time.time;
							}
					}
		
					// Scrolling happens only while the touch is in the outer 20% band of the
					// screen.
					if (centerP2.x < Camera.main.pixelWidth * 0.2f ||
							centerP2.x > Camera.main.pixelWidth * 0.8f ||
							centerP2.y < Camera.main.pixelHeight * 0.2f ||
							centerP2.y > Camera.main.pixelHeight * 0.8f) {
					
							ray = Camera.main.ScreenPointToRay (centerP2);
							if (Physics.Raycast (ray, out hit, Mathf.Infinity, 1 << LayerMask.NameToLayer(app.layer_ground))) {
									if (hit.point.x > moveXMin) {
											if (hit.point.x < moveXMax) {
													if (hit.point.z > moveZMin) {
															if (hit.point.z < moveZMax) {

																	// Turns the angle into a direction, for example 90°
																	// gives (1,0,0), rotates it into world space, and
																	// flattens it so the camera slides without changing
																	// height.
																	updateTemp.Set (speedMove * 10.0f * Time.deltaTime * Mathf.Sin (touch_Y_Angle * Mathf.Deg2Rad),
															                speedMove * 10.0f * Time.deltaTime * Mathf.Cos (touch_Y_Angle * Mathf.Deg2Rad),
															                0);
																	updateTemp = transform.rotation * updateTemp;
																	updateTemp.y = 0.0f;
																	transform.Translate (updateTemp, Space.World);
															}
													}
											}
									}
							}
					}
			}








			// zoom # start
			if (Input.touchCount == 2 && app.enableTouchZoom) {
					touch = Input.GetTouch (0);
					Touch touch2 = Input.GetTouch (1);
					// A new finger resets the baseline spacing and the pivot, using a ray against
					// any layer.
					if (touch.phase == TouchPhase.Began || touch2.phase == TouchPhase.Began) {
							deltaDistance = 0;
							lastDistance = Vector2.Distance (touch.position, touch2.position);
							centerP3 = Vector3.zero;
							ray = Camera.main.ScreenPointToRay (new Vector3 (Camera.main.pixelWidth / 2, Camera.main.pixelHeight / 2, 0));
							if (Physics.Raycast (ray, out hit)) {
									centerP3 = hit.point;
									distance = Vector3.Distance (centerP3, transform.position);
								
							}
					} else if (touch.phase == TouchPhase.Moved || touch2.phase == TouchPhase.Moved) {
							if (centerP3 != Vector3.zero) {
									newDistance = Vector2.Distance (touch.position, touch2.position);
									deltaDistance = newDistance - lastDistance;
									lastDistance = newDistance;
									// Spreading the fingers lowers the distance. For example, 50
									// px more spread with speedZoom 1 and a 0.02 s frame moves the
									// camera 1 unit closer, kept within 1 to 15 by default.
									distance -= deltaDistance * speedZoom * Time.deltaTime;
									distance = Mathf.Clamp (distance, distanceMin, distanceMax);
									
									transform.position = transform.rotation * new Vector3 (0.0f, 0.0f, -distance) + centerP3;
									
							}					
					}
			}

			// zoom # end

		}


		/// <summary>
		/// Shifts the angle by one turn at most, so an input from -360 to 720 ends up from 0 to
		/// 360.
		/// </summary>
		float AngleClamp (float angle)
		{
				if (angle < 0) {
						angle += 360;
				}
				if (angle > 360) {
						angle -= 360;
				}
				return angle;
		}
	/// <summary>
	/// Applies the same one-turn wrap, then clamps the result to min..max.
	/// </summary>
	float AngleClamp (float angle, float min, float max)
	{
		if (angle < 0) {
			angle += 360;
		}
		if (angle > 360) {
			angle -= 360;
		}
		return Mathf.Clamp(angle,min,max);
	}
}
