using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Root of a building preview. Its children are trigger colliders that stay enabled while hidden,
/// so the aiming ray of BuildSystem still finds them.
/// </summary>
public class FakeObjectScript : MonoBehaviour
{
    public List<Collider> hitBlockPoints = new List<Collider>();

    [SerializeField]
    float ConnectMargin = 0.3f; // covers the HeightOffset gap above the ground

    Renderer[] renderers;
    Collider[] colliders;
    Vector3[] startPos;
    Quaternion[] startRot;

    void Awake()
    {
        renderers = GetComponentsInChildren<Renderer>();
        colliders = GetComponentsInChildren<Collider>();
        startPos = new Vector3[transform.childCount];
        startRot = new Quaternion[transform.childCount];
        for (int i = 0; i < transform.childCount; i++)
        {
            startPos[i] = transform.GetChild(i).localPosition;
            startRot[i] = transform.GetChild(i).localRotation;
        }
    }

    public void Show()
    {
        ApplyRotation();
        SetRenderers(true);
    }

    public void Hide()
    {
        SetRenderers(false);
    }

    void SetRenderers(bool state)
    {
        foreach (Renderer r in renderers)
        {
            if (r)
            {
                r.enabled = state;
            }
        }
    }

    /// <summary>
    /// Turns the children as SpawnObject will turn the piece: a wall with rotation 2 moves to the far
    /// edge of the cell facing back, other types turn by quarter turns.
    /// </summary>
    public void ApplyRotation()
    {
        BuildSystem bs = BuildSystem.instantiate;
        if (!bs)
        {
            return;
        }
        int r = bs.RotationId[bs.selectedObject];
        Quaternion rot = Quaternion.Euler(0, 90 * r, 0);
        Vector3 offset = Vector3.zero;
        if (bs.selectedObject == 2)
        {
            rot = r == 2 ? Quaternion.Euler(0, 180, 0) : Quaternion.identity;
            offset = r == 2 ? new Vector3(0, 0, 5) : Vector3.zero;
        }
        for (int i = 0; i < startPos.Length && i < transform.childCount; i++)
        {
            transform.GetChild(i).localPosition = offset + rot * startPos[i];
            transform.GetChild(i).localRotation = rot * startRot[i];
        }
    }

    /// <summary>
    /// The cell is taken when a placed piece's "BlockPoint" lies inside the preview's colliders.
    /// The preview's own children are renamed by BuildSystem, so they never match.
    /// </summary>
    public bool CheckBlockPoint()
    {
        hitBlockPoints.Clear();
        foreach (Collider own in colliders)
        {
            if (!own || !own.enabled)
            {
                continue;
            }
            Bounds b = own.bounds;
            foreach (Collider c in Physics.OverlapSphere(b.center, b.extents.magnitude, ~0, QueryTriggerInteraction.Collide))
            {
                if (c.name == "BlockPoint" && c.transform.root != transform.root && Inside(b, c.bounds.center) && !hitBlockPoints.Contains(c))
                {
                    hitBlockPoints.Add(c);
                }
            }
        }
        return hitBlockPoints.Count > 0;
    }

    /// <summary>
    /// A piece here can stand when one of the preview's colliders touches a placed piece or solid
    /// ground. Characters (and a piece being rebuilt, which BuildSystem tags "Player") and other
    /// previews do not count.
    /// </summary>
    public bool CheckConnect()
    {
        foreach (Collider own in colliders)
        {
            if (!own || !own.enabled)
            {
                continue;
            }
            Bounds b = own.bounds;
            foreach (Collider c in Physics.OverlapSphere(b.center, b.extents.magnitude + ConnectMargin, ~0, QueryTriggerInteraction.Collide))
            {
                Transform root = c.transform.root;
                if (root == transform.root || root.tag == "Player" || root.tag == "Enemy" || root.GetComponent<FakeObjectScript>())
                {
                    continue;
                }
                if ((!c.isTrigger || root.GetComponent<BuildObjScript>()) && Touch(b, c.bounds))
                {
                    return true;
                }
            }
        }
        return false;
    }

    static bool Inside(Bounds b, Vector3 p)
    {
        Vector3 d = p - b.center;
        Vector3 e = b.extents * 0.9f;
        return Mathf.Abs(d.x) <= e.x && Mathf.Abs(d.y) <= e.y && Mathf.Abs(d.z) <= e.z;
    }

    bool Touch(Bounds a, Bounds b)
    {
        Vector3 d = a.center - b.center;
        Vector3 e = a.extents + b.extents;
        return Mathf.Abs(d.x) <= e.x + ConnectMargin && Mathf.Abs(d.y) <= e.y + ConnectMargin && Mathf.Abs(d.z) <= e.z + ConnectMargin;
    }
}
