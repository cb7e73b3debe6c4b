/*
 * Also runs in edit mode, turning this object every frame to face the vertical axis through the
 * world origin.
 */
using UnityEngine;
[ExecuteInEditMode]
public class SpawnP : MonoBehaviour
{
    private void Update()
    {
        transform.rotation = Quaternion.LookRotation(new Vector3(0, transform.position.y, 0) - transform.position, Vector3.up);
    }
}
