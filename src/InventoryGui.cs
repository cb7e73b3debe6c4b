using UnityEngine;

/// <summary>
/// The in-game weapon-slot bar; GuiManager only keeps a reference to it.
/// </summary>
public class InventoryGui : MonoBehaviour
{
}
