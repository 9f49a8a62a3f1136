/*
 * Spins this object at speed degrees per second, about Z, or about Y when isRotateZ is false.
 */
using UnityEngine;

public class RotateTransform : MonoBehaviour {

public float speed = 1.0F;
public bool isRotateZ = true;
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {

		if (isRotateZ) {
			transform.Rotate(0, 0, speed * Time.deltaTime);
		} else {
			transform.Rotate(0, speed * Time.deltaTime, 0);
		}
	
	}
}
