using System.Collections;
using UnityEngine;

/// <summary>
/// Added by PickUpWeapon to a dropped weapon that falls with a Rigidbody and a solid collider. Once
/// it has settled, or after MaxTime, the Rigidbody goes and the collider is a trigger again.
/// </summary>
public class DestroyRigidbody : MonoBehaviour
{
    static WaitForSeconds w05 = new WaitForSeconds(0.5f);
    const float MaxTime = 5f;

    IEnumerator Start()
    {
        float time = 0;
        Vector3 lastPos = transform.position;
        while (true)
        {
            yield return w05;
            time += 0.5f;
            if (time >= 1f && Vector3.Distance(lastPos, transform.position) < 0.01f || time >= MaxTime)
            {
                break;
            }
            lastPos = transform.position;
        }
        Rigidbody myRigidbody = GetComponent<Rigidbody>();
        if (myRigidbody)
        {
            Destroy(myRigidbody);
        }
        Collider collider = GetComponent<Collider>();
        if (collider)
        {
            collider.isTrigger = true;
        }
        Destroy(this);
    }
}
