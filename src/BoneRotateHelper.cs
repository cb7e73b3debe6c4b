/*
 * Adds a fixed rotation to this bone in LateUpdate each frame, after animation has posed it;
 * OnValidate converts the inspector's Euler angles into the stored quaternion.
 */
using UnityEngine;

public class BoneRotateHelper : MonoBehaviour
{
    [SerializeField]
    private Vector3 Offset;

    [SerializeField]
    private Quaternion offset;

    private void OnValidate()
    {
        offset = Quaternion.Euler(Offset);
    }

    private void LateUpdate()
    {
        transform.rotation *= offset;
    }
}
