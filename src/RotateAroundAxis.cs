/*
 * Turns the object each frame about its own X, Y or Z axis, as _axis selects, at speed degrees per
 * second.
 */
using UnityEngine;

public class RotateAroundAxis : MonoBehaviour {


	public Axis _axis;
	public float speed = 1.0f;

	void Update () 
	{
		// Any other _axis value leaves the object unrotated.
		if (_axis == Axis.X) 
		{
			transform.Rotate (Vector3.right, 1.0f * speed * Time.deltaTime);
		} 
		else if (_axis == Axis.Y) 
		{
			transform.Rotate (Vector3.up, 1.0f * speed * Time.deltaTime);
		} 
		else if (_axis == Axis.Z) 
		{
			transform.Rotate (Vector3.forward, 1.0f * speed * Time.deltaTime);
		}
	
	}
}
