/*
 * LateUpdate multiplies the rotation by the Rotate Euler step every frame, after animation has
 * updated, so the turn is added on top of the animated pose.
 */
using UnityEngine;

public class RotateJoint : MonoBehaviour
{
	[SerializeField]
	private Vector3 Rotate;

	private void Start()
	{
	}

	private void LateUpdate()
	{
		transform.rotation *= Quaternion.Euler(Rotate);
	}
}
