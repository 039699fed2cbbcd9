// Stands in for the ad network plugin's AdManager (ads are not rebuilt): each call writes what it would show.
using UnityEngine;

public class AdManager : MonoBehaviour
{
    public static AdManager instance;
    public static float defaultAdInterval;
    public static int remoteInitialNoAd;

    void Awake()
    {
        instance = this;
    }

    public void HideBanner()
    {
        Debug.Log("AdManager: hide banner");
    }

    public void ShowTestInterstitial()
    {
        Debug.Log("AdManager: show test interstitial");
    }

    public void showRewarded()
    {
        Debug.Log("AdManager: show rewarded");
    }
}
