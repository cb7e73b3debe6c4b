/*
 * Spins the object by the Rotate Euler step on every physics tick, using a quaternion cached in
 * Start, so its speed follows the fixed timestep rather than the frame rate.
 */
using UnityEngine;

public class RotateObject : MonoBehaviour
{
	[SerializeField]
	private Vector3 Rotate;

	private Quaternion rotate;

	private void Start()
	{
		rotate = Quaternion.Euler(Rotate);
	}

	private void FixedUpdate()
	{
		transform.rotation *= rotate;
	}
}
