/*
 * Keeps a new piece's colliders as triggers until no Player-tagged rigidbody overlaps it, then
 * makes them solid and removes itself.
 */
using UnityEngine;


public class ColliderStart : MonoBehaviour
{
    [HideInInspector]
    public bool Collided=true;

    void Start()
    {
        Collider[] Colliders = GetComponentsInChildren<Collider>();
        foreach(Collider Col in Colliders)
        {
            Col.isTrigger = true;
            Col.material = BuildSystem.instantiate.buildMaterial;
        }
        
    }

    private void OnTriggerStay(Collider other)
    {
        if (other.attachedRigidbody)
        {
            if (other.transform.tag == "Player")
            {
                Collided = true;
            }
        }
        
    }

    private void FixedUpdate()
    {
        // Collided starts true and is reset after each check, so the first FixedUpdate never
        // solidifies and later ones see only the overlaps reported since.
        if (!Collided)//Awake event sem működik itt ezért egy csúnya trükkel kell dolgoznom FixedUpdate-re
        {
            Collider[] Colliders = GetComponentsInChildren<Collider>();

            foreach (Collider Col in Colliders)
            {
                Col.isTrigger = false;
            }
            Destroy(this);
        }
        Collided = false;

        

    }
}
