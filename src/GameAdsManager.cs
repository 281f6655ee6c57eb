/*
 * Starts Unity Ads with the Android game ID, shows in a text each frame whether an ad is ready,
 * and on request shows an ad and logs how it ended.
 */
using UnityEngine.Advertisements;
using UnityEngine.UI;
using UnityEngine;
public class GameAdsManager : MonoBehaviour
{
    public static string iosGameID = "YOUR_IOS_GAME_ID";
    public static string androidGameID = "YOUR_ANDROID_GAME_ID";
    public static bool enableTestMode = true;
    public Text tex;
    void Start()
    {
        // The second argument turns test mode off.
        Advertisement.Initialize(androidGameID, false);
    }
    private void Update()
    {
        // With no text assigned, the readiness check is skipped.
        if (tex == null)
        {
            return;
        }

        if (Advertisement.IsReady())
        {
            tex.text = "OK!!!";
        }
        else
        {
            tex.text = "等待广告资源下载！！！";
        }
    }
    /// <summary>
    /// Also skips the call while an ad is showing, so repeated taps start only one.
    /// </summary>
    public void showAd()
    {
        // Check if UnityAds ready before calling Show method:
        if (!Advertisement.isShowing && Advertisement.IsReady())
        {
            Debug.Log("Showing ad now...");
            Advertisement.Show(new ShowOptions() { resultCallback = HandleShowResult });
        }
    }
    /// <summary>
    /// Logs at info, warning or error level according to how the ad ended.
    /// </summary>
    static void HandleShowResult(ShowResult result)
    {
        switch (result)
        {
            case ShowResult.Finished:
                {
                    Debug.Log("The ad was successfully shown.");
                    break;
                }
            case ShowResult.Skipped:
                {
                    Debug.LogWarning("The ad was skipped before reaching the end.");
                    break;
                }
            case ShowResult.Failed:
                {
                    Debug.LogError("The ad failed to be shown.");
                    break;
                }
        }
    }
}
