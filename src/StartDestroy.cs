/*
 * At start, asks the MergeMesh on this object to hide each part named in Names.
 */
using UnityEngine;

public class StartDestroy : MonoBehaviour
{
    [SerializeField] private string[] Names;
    private void Start()
    {
        MergeMesh mm = GetComponent<MergeMesh>();
        for (int i = 0; i < Names.Length; i++)
        {
            mm.HideByName(Names[i]);
        }
    }
}
