using UnityEngine;

/// <summary>
/// Edit panel of planes, walls and roofs. rotationID is in absolute quarter turns and id is the
/// chosen variation; BuildSystem reads both back when edit mode ends.
/// </summary>
public class EditObjectScript : MonoBehaviour
{
    public bool fliped;
    public int rotationID;
    public int id;

    [SerializeField]
    GameObject[] Variations;
    [SerializeField]
    Transform Model;

    public void Set(int rotationID, int variationID, bool flipped)
    {
        this.rotationID = rotationID;
        id = variationID;
        fliped = flipped;
        Refresh();
    }

    public void SelectVariation(int variationID)
    {
        id = variationID;
        Refresh();
    }

    public void Rotate()
    {
        rotationID = (rotationID + 1) % 4;
        Refresh();
    }

    /// <summary>
    /// Turns the wall to face the other way, which is half a turn.
    /// </summary>
    public void Flip()
    {
        fliped = !fliped;
        rotationID = (rotationID + 2) % 4;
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
