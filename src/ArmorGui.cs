/*
 * Shows the upper half of the player's health as armor, both as an image fill and as a text,
 * updated every frame.
 */
using UnityEngine;
using UnityEngine.UI;

public class ArmorGui : MonoBehaviour
{
    [SerializeField]
    private Text text;

    [SerializeField]
    private RectTransform Slider;

    private float realx;
    private float armor;
    private Image image;
    private float max;
    void Start()
    {
        realx = Slider.sizeDelta.x;
        image = Slider.GetComponent<Image>();
    }

    public void Set()
    {
        image.fillAmount = armor / (max/2);
        text.text = Mathf.RoundToInt(armor) + "|" + max/2;
    }

    void Update()
    {
        if (HealthGui.characterHealth)
        {
            max = HealthGui.characterHealth.MaxHealth;
            // Example: max 200 and health 150 give armor 50 of 100, a fill of 0.5 and the text
            // "50|100"; health at or below 100 shows 0.
            armor = HealthGui.characterHealth.Health - (max/2);
            if (armor < 0)
            {
                armor = 0;
            }
            Set();
        }
    }
}
