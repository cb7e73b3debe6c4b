// Stand-in for MS Vehicles Free's scene controller: a plain MonoBehaviour the game only enables and disables.
using UnityEngine;

public class MSSceneControllerFree : MonoBehaviour
{
}
