/*
 * Moves a platform back and forth along one axis each frame, using a ping-pong offset around zero
 * plus a constant push from speed.
 */
using UnityEngine;

public class platformBehaviour : MonoBehaviour
{
	

	public float motionMagnitude;
	public float speed;
	public int direction;
	public int directionStart;

	private float startX;
	private float startY;

	private float currentX;
	private float currentY;

	private float innerTimer;


	void Start ()
	{
		startX = gameObject.transform.position.x;
		startY = gameObject.transform.position.y;
		innerTimer = 0;
	}


	void Update ()
	{
		innerTimer += Time.deltaTime;

		if (speed == 0f) {
			return;
		}

		currentX = 0;
		currentY = 0;
		// PingPong runs from 0 to motionMagnitude, so the centred term lies within ±magnitude/2.
		// With magnitude 2 at time 0.5 it gives -0.5, and speed is then added in the same sign,
		// pushing the step away from zero.
		float oneStep = (Mathf.PingPong (innerTimer, motionMagnitude) - motionMagnitude / 2) * Time.deltaTime; 
		if (oneStep >= 0) {
			oneStep += speed * Time.deltaTime;
		} else {
			oneStep -= speed * Time.deltaTime;
		}
		// Any nonzero directionStart mirrors the motion. Direction 1 moves along x; any other
		// value moves along y.
		if (directionStart != 0) {
			oneStep *= -1;
		}
		if (direction == 1) {
			currentX = oneStep;
		} else {
			currentY = oneStep;
		}
		gameObject.transform.Translate (currentX, currentY, 0f);

	}
}
