/*
 * Press calls a static method, named by a string, on an Android Java class, so it only works on
 * Android.
 */
using UnityEngine;

public class PrivacyPolicy : MonoBehaviour
{
	[SerializeField]
	private string Url;

	public void Press()
	{
		new AndroidJavaClass("com.xiaomiad.ADManager").CallStatic("ShowYinSi");
	}
}
