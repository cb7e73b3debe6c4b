/*
 * Lets a child trigger report Player-tagged rigidbody overlaps to the parent's ColliderStart, and
 * removes itself when the parent has none.
 */
using UnityEngine;


public class ColliderStartHelper : MonoBehaviour{


    ColliderStart colliderStart;
    private void Awake()
    {
        colliderStart = transform.parent.GetComponent<ColliderStart>();
        if(colliderStart==null)
        {
            Destroy(this);
        }


    }


    private void OnTriggerStay(Collider other)
    {
        if (other.attachedRigidbody)
        {
            if (other.transform.tag == "Player")
            {

                colliderStart.Collided = true;



            }
        }
    }
}
