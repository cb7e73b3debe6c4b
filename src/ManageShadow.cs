/*
 * When destroyed during play, passes its polygon to the terrain shadow manager so that the
 * lightmap under it is repainted.
 */
using UnityEngine;

public class ManageShadow : MonoBehaviour
{

    /// <summary>
    /// World-space outline read on the x and z axes; RemoveShadow ignores it if it has fewer than 3
    /// points.
    /// </summary>
    public Vector3[] data;

    void OnDestroy()
    {

        if (Application.isPlaying)
        {
            ManageShadowOnTerrain.RemoveShadow(data);
        }
    }
    // Use this for initialization
    void Start()
    {

    }


}
