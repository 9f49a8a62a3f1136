/*
 * In LateUpdate, after targets have moved, sets this object's local position to the target's world
 * position, scaled per axis by factor, plus offset.
 */
using UnityEngine;

public class FixedFollow : MonoBehaviour {
	
	public Transform local;
	public Transform target;
	public Vector3 factor = Vector3.one;
	public Vector3 offset = Vector3.zero;
	// Use this for initialization
	void Awake () {
		local = this.transform;
	}
	
	// Update is called once per frame
	void LateUpdate () {
		if(!target)
			return;
		Vector3 tmpPos = target.position;
		
		// For example, target (2,4,0), factor (1,0.5,1) and offset (0,1,0) give (2,3,0).
		tmpPos.x = offset.x + tmpPos.x * factor.x;
		tmpPos.y = offset.y + tmpPos.y * factor.y;
		tmpPos.z = offset.z + tmpPos.z * factor.z;
		
		local.localPosition = tmpPos;
	}
}
