/*
 * Drives a revive point on a character. A coroutine loop measures the camera distance and shows
 * the revive canvas within 30 units. It feeds the fraction of revive time left to the bar. While
 * the local player is close, alive and has a clear line of sight, it registers a pickup button
 * with the GUI manager. The poll rate adapts to the state, and OnDestroy removes any button that
 * is still registered.
 */
using CoverShooter;
using System.Collections;
using UnityEngine;

public class ReviveCollider : MonoBehaviour
{
	private Renderer renderer;

	private Transform camera;

	private float dist;

	private bool added;

	private CharacterMotor myPlayer;

	private CharacterHealth _health;

	private GuiManager guiManager;

	[SerializeField]
	private Transform ReviveCanvas;

	private ReviveGui ReviveGui;

	private WaitForSeconds w15 = new WaitForSeconds(1.5f);

	private WaitForSeconds w05 = new WaitForSeconds(0.5f);

	private WaitForSeconds w02 = new WaitForSeconds(0.2f);

	private LayerMask layerMask = -45057;

	private Vector3 PickUpoffset = new Vector3(0f, 1f, 0f);

	private RaycastHit hit = default(RaycastHit);

	/// <summary>
	/// Starts true because Start hides the canvas, so the first pass within 30 units turns the
	/// canvas on.
	/// </summary>
	private bool hideCanvas = true;

	/// <summary>
	/// Start runs as a coroutine; it fetches the references once before the loop, taking the
	/// renderer and health from the root of this object's hierarchy.
	/// </summary>
	private IEnumerator Start()
	{
		Debug.LogError("heloke");
		renderer = transform.root.GetComponentInChildren<SkinnedMeshRenderer>();
		camera = global::UnityEngine.Camera.main.transform;
		guiManager = GuiManager.instance;
		myPlayer = CharacterMotor.myPlayer;
		_health = transform.root.GetComponent<CharacterHealth>();
		ReviveGui = ReviveCanvas.GetComponentInChildren<ReviveGui>();
		ReviveCanvas.gameObject.SetActive(false);
		while (true)
		{
			dist = Vector3.Distance(camera.position, transform.position);
			if (dist > 30f)
			{
				if (!hideCanvas)
				{
					hideCanvas = true;
					ReviveCanvas.gameObject.SetActive(false);
				}
			}
			else if (hideCanvas)
			{
				hideCanvas = false;
				ReviveCanvas.gameObject.SetActive(true);
			}
			// Sends the fraction of revive time left, for example 3 of 10 seconds gives 0.3;
			// ReviveGui raises negative values to 0.
			ReviveGui.Set(_health.ReviveTimeOut / _health.fullReviveTimeOut);
			// Every test must pass: within 8 units, the mesh visible to some camera, the player
			// alive, and the ray from the camera hitting this very transform first rather than
			// something in front of it.
			if (myPlayer != null && dist < 8f && renderer.isVisible && myPlayer.IsAlive && Physics.Raycast(camera.position, transform.position - camera.position, out hit, dist, layerMask) && hit.collider.transform == transform)
			{
				// The added flag makes sure the button is added or removed only once per change of
				// state.
				if (!added)
				{
					added = true;
					guiManager.AddPickUpButton(transform);
				}
			}
			else
			{
				if (myPlayer == null)
				{
					// The local player may not exist yet when Start runs, so it is looked up again
					// on each failing pass.
					myPlayer = CharacterMotor.myPlayer;
				}
				if (added)
				{
					added = false;
					guiManager.RemovePickUpButton(transform);
				}
			}
			// Polls every 0.2 s while the button is shown, every 1.5 s beyond 50 times the LOD
			// bias (50 units at bias 1), and every 0.5 s otherwise.
			if (added)
			{
				yield return w02;
			}
			else if (dist > 50f * QualitySettings.lodBias)
			{
				yield return w15;
			}
			else
			{
				yield return w05;
			}
		}
	}

	private void OnDestroy()
	{
		// Without this, destroying the object while registered would leave a button pointing at a
		// destroyed transform.
		if (added)
		{
			added = false;
			GuiManager.instance.RemovePickUpButton(transform);
		}
	}
}
