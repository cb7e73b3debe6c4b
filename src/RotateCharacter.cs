/*
 * A horizontal drag on this UI element spins the menu's current character: each drag event
 * subtracts delta.x times Sensitivity from the menu's addRotation, but only while that character
 * is active.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class RotateCharacter : MonoBehaviour, IDragHandler, IEventSystemHandler
{
	[SerializeField]
	private float Sensitivity = 0.3f;

	private MenuScript ms;

	private void Start()
	{
		ms = MenuScript.instatiate;
	}

	public void OnDrag(PointerEventData data)
	{
		if (ms.CurrentCharacter != null && ms.CurrentCharacter.activeInHierarchy)
		{
			// A 100-pixel drag to the right at 0.3 gives -30.
			ms.addRotation -= data.delta.x * Sensitivity;
		}
	}
}
