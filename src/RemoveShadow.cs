/*
 * Start and Update are both empty, so attaching this component changes nothing.
 */
using UnityEngine;

public class RemoveShadow : MonoBehaviour
{
	private void Start()
	{
	}

	private void Update()
	{
	}
}
