/*
 * Builds len emoji buttons starting at startID, each named by its index and given its sprite and
 * name from Emojitems. Pressing a button parses that name back into an ID and asks MenuScript to
 * play the matching animation.
 */
using UnityEngine;
using UnityEngine.UI;

public class SpawnEmojiItem : MonoBehaviour
{
    [SerializeField] Emojitems emojitems;
    [SerializeField] GameObject Item;
    [SerializeField] private int startID;
    [SerializeField] private int len;

    private void Start()
    {
        for (int i = startID; i < startID + len; i++)
        {
            GameObject g = Instantiate<GameObject>(Item, transform);
            g.name = i.ToString();
            g.transform.GetChild(0).GetComponent<Image>().sprite = emojitems.GetSprite(i);
            g.transform.GetChild(1).GetChild(0).GetComponent<Text>().text= emojitems.names[i];
        }
        Item.SetActive(false);
    }

    public void PressButton(GameObject btn)
    {
        int id = int.Parse(btn.name);
        MenuScript.instatiate.ShowAnimation(id);
    }
}
