/*
 * Holds two ad entry points. PressVideo calls a static method on an Android Java class, passing a
 * string argument. ShowRewardedAd shows the Unity Ads "rewardedVideo" placement when it is ready
 * and sends the outcome to HandleShowResult. Only a finished view pays out.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Advertisements;
using UnityEngine.UI;

public class RewardVideo : MonoBehaviour
{
    public void PressVideo()
    {
        Debug.LogError("#########PressVideo");
        new AndroidJavaClass("com.xiaomiad.ADManager").CallStatic("ShowVideo", "RedioWard");
    }

    public void ShowRewardedAd()
    {
        // If the ad is not ready, the call does nothing, with no callback and no fallback.
        if (Advertisement.IsReady("rewardedVideo"))
        {
            ShowOptions o = new ShowOptions();
            o.resultCallback = new System.Action<ShowResult>(HandleShowResult);
            var options = o;
            Advertisement.Show("rewardedVideo", options);
        }
    }

    private void HandleShowResult(ShowResult result)
    {
        switch (result)
        {
            case ShowResult.Finished:
                Debug.Log("The ad was successfully shown.");
                // Pays 5 through MoneyPanelScript; skipped and failed views give nothing.
                MoneyPanelScript.AddMoney(5, 2f);
                break;
            case ShowResult.Skipped:
                Debug.Log("The ad was skipped before reaching the end.");
                break;
            case ShowResult.Failed:
                Debug.LogError("The ad failed to be shown.");
                break;
        }
    }
}
