/*
 * Press switches the main camera to deferred shading.
 */
using UnityEngine;

public class deferred : MonoBehaviour
{
	public void Press () {
		Camera.main.renderingPath = RenderingPath.DeferredShading;
	}
}
