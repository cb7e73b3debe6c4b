/*
 * Logs an error when this component is disabled or destroyed.
 */
using UnityEngine;

public class DebugDisable : MonoBehaviour
{
	
	private void OnDisable() {
		Debug.LogError("Disabled");
		
		}
	private void OnDestroy() {
		Debug.LogError("Destroyed");
	}
}
