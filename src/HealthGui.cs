/*
 * Draws the player's health bar and text every frame from a static CharacterHealth that other code
 * assigns, clamping health between 0 and half of MaxHealth.
 */
using UnityEngine;
using UnityEngine.UI;
using CoverShooter;

public class HealthGui : MonoBehaviour
{
	[SerializeField]
	Text text;
	[SerializeField]
	RectTransform Slider;
	float realx;
	Image image;
	public static CharacterHealth characterHealth;
	float health;
	float max;
	CharacterMotor characterMotor;
	private void Start()
	{
		realx = Slider.sizeDelta.x;
		image = Slider.GetComponent<Image>();
	}
	public void Set()
	{
		// The bar fills relative to half of MaxHealth. For example, with MaxHealth 200 and Health
		// 60 the fill is 0.6 and the text reads "60|100".
		image.fillAmount = health / (max / 2);
		text.text = Mathf.RoundToInt(health)+"|"+ (max / 2);
	}
	// Update is called once per frame
	void Update()
    {
        if (characterHealth)
        {
			health = characterHealth.Health;
			max = characterHealth.MaxHealth;
			if (health > max / 2)
            {
				health = max / 2;
            }
			if (health<0)
			{
				health = 0;
			}
			Set();
		}
	}
}
