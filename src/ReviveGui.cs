/*
 * Draws a revive progress bar: Awake stores the slider's full width, and Set scales that width by
 * a fraction and writes the fraction as a percentage.
 */
using UnityEngine;
using UnityEngine.UI;
using CoverShooter;

public class ReviveGui : MonoBehaviour
{
    [SerializeField]
    private Text text;

    [SerializeField]
    private RectTransform Slider;

    private Image image;

    public static CharacterHealth characterHealth;

    private float realx;

    private void Awake()
    {
        realx = Slider.sizeDelta.x;
        image = Slider.GetComponent<Image>();
    }

    public void Set(float m)
    {
        Vector2 sizeDelta = Slider.sizeDelta;
        // Negative fractions become 0, but values above 1 are not capped; 0.45 gives 45% of realx
        // and the text "45".
        if (m < 0f)
        {
            m = 0f;
        }

        sizeDelta.x = m * realx;
        Slider.sizeDelta = sizeDelta;
        if (text)
        {
            text.text = (m * 100f).ToString("00");
        }
    }
}
