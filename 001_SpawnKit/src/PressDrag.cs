/*
 * Rotates about the Y axis from NGUI drag deltas, turning target when it is set or else this
 * object.
 */
using UnityEngine;

public class PressDrag : MonoBehaviour
{
	public Transform target;
	private Transform mTrans;

	public float speed = 1f;

	void Start ()
	{
		mTrans = transform;
	}
	
	void OnPress ()
	{
	}
	
	public void rotateTarge(Vector2 delta)
	{
		if(target != null)
			target.localRotation = Quaternion.Euler( 0, -0.5f * delta.x * speed , 0 ) * target.localRotation;
		else 
			mTrans.localRotation = Quaternion.Euler( 0, -0.5f * delta.x * speed , 0 ) * mTrans.localRotation;
	}
	
	void OnDrag (Vector2 delta)
	{   UICamera.currentTouch.clickNotification = UICamera.ClickNotification.None;
		rotateTarge(delta);

	}
}
