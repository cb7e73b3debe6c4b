/*
 * A practice editing panel that hides the camera crosshair while it is enabled and shows it again
 * when disabled; PressBack destroys the panel, which also runs OnDisable.
 */
using UnityEngine;

public class PracticeEditing : MonoBehaviour
{
	public void PressBack()
	{
		Object.Destroy(base.gameObject);
	}

	private void OnEnable()
	{
		IngameManager.instance.Camera.IsCrosshairEnabled = false;
	}

	private void OnDisable()
	{
		IngameManager.instance.Camera.IsCrosshairEnabled = true;
	}
}
