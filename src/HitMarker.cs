/*
 * Fades a hit indicator and turns it to point toward the hit's target on the horizontal XZ plane,
 * measured relative to the camera's yaw; each enable resets it to full opacity.
 */
using UnityEngine;
using UnityEngine.UI;

public class HitMarker : MonoBehaviour
{
	Image image;
	Color color=Color.white;
	public Transform Target;
	[SerializeField]
	Transform Camera;
	Transform character;
	private void Start()
	{
		image = GetComponent<Image>();
	}
	private void OnEnable()
	{
		color.a = 1;
	}
	float rotation;
	Vector2 cameraPos;
	Vector2 targetPos;
	Vector2 targetDir;

	float AngleInDeg(Vector3 vec1, Vector3 vec2)
	{
		return Mathf.Atan2(vec2.y - vec1.y, vec2.x - vec1.x) * 180 / Mathf.PI;
	}
	// Update is called once per frame
	void Update()
    {
		// Lerping toward zero by deltaTime multiplies the alpha by (1 − dt) each frame. At 60 fps
		// that is about 0.983 per frame, so falling from 1 below 0.01 and disabling the marker
		// takes roughly 270 frames, or about 4.6 seconds.
		color.a = Mathf.Lerp(color.a,0, Time.deltaTime);
		image.color = color;
		if (color.a<0.01)
		{
			gameObject.SetActive(false);
		}
		if (Target)
		{
			cameraPos.x = Camera.position.x;
			cameraPos.y = Camera.position.z;
			targetPos.x = Target.position.x;
			targetPos.y = Target.position.z;
			float angle = AngleInDeg(cameraPos, targetPos) - 90 + Camera.eulerAngles.y;
			transform.rotation = Quaternion.Euler(0, 0, angle);
		}
		
	}
}
