/*
 * Keeps one ramp preview in step with a rotation and a variation index: each public setter stores
 * its value and calls Refresh, which shows only the chosen variation and turns the model by
 * quarter turns.
 */
using UnityEngine;

/// <summary>
/// Edit panel of ramps: the ramp version of EditObjectScript, without flipping.
/// </summary>
public class EditRampScript : MonoBehaviour
{
    public int rotationID;
    public int id;

    [SerializeField]
    GameObject[] Variations;
    [SerializeField]
    Transform Model;

    public void Set(int rotationID, int variationID)
    {
        this.rotationID = rotationID;
        id = variationID;
        Refresh();
    }

    public void SelectVariation(int variationID)
    {
        id = variationID;
        Refresh();
    }

    public void Rotate()
    {
        // Wraps after four quarter turns, so 3 goes back to 0 and the angle stays 0, 90, 180 or
        // 270.
        rotationID = (rotationID + 1) % 4;
        Refresh();
    }

    void Refresh()
    {
        if (Variations != null)
        {
            for (int i = 0; i < Variations.Length; i++)
            {
                if (Variations[i])
                {
                    // An id outside the array hides every variation, and empty slots are skipped.
                    Variations[i].SetActive(i == id);
                }
            }
        }
        if (Model)
        {
            Model.rotation = Quaternion.Euler(0, rotationID * 90, 0);
        }
    }
}
