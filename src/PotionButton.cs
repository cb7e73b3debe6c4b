/*
 * A potion button. Refresh shows a multiplier based on the player's potion count. Use dims the
 * icon and drains a fill bar while the player stays giant, then hides the button. OnEnable shows a
 * tutorial hint only the first time, which a saved key records.
 */
using System.Collections;
using CoverShooter;
using UnityEngine;
using UnityEngine.UI;

public class PotionButton : MonoBehaviour
{
	[SerializeField]
	private Image BG;

	[SerializeField]
	private Image Sprite;

	[SerializeField]
	private Text Text;

	[SerializeField]
	private GameObject TutorialText;

	public void Refresh()
	{
		// With Potion = 2 this shows 1 + 0.5 * 2 = "2.00".
		Text.text = (1f + 0.5f * CharacterMotor.myPlayer.Potion).ToString("F2");
	}

	public void Use()
	{
		StartCoroutine(_Use());
	}

	private void OnEnable()
	{
		BG.fillAmount = 1f;
		if (SaveSystem.HasKey("PotionTut"))
		{
			// Once the key exists, the hint object is destroyed, so later enables never show it.
			Object.Destroy(TutorialText);
			return;
		}
		SaveSystem.SetInt("PotionTut", 1);
		TutorialText.SetActive(value: true);
	}

	private IEnumerator _Use()
	{
		float start = Time.time;
		Color color = Sprite.color;
		// Alpha 0.8 dims the icon while the effect runs; it goes back to 1 when the loop ends.
		color.a = 0.8f;
		Sprite.color = color;
		while (CharacterMotor.myPlayer.isGigant)
		{
			// The bar empties linearly and reaches zero 10 seconds after Use.
			BG.fillAmount = 1f - (Time.time - start) / 10f;
			yield return new WaitForEndOfFrame();
		}
		color = Sprite.color;
		color.a = 1f;
		Sprite.color = color;
		// OnEnable refills the bar the next time the button is shown.
		base.gameObject.SetActive(value: false);
	}
}
