/*
 * Copies tuning values from Firebase Remote Config into player fields, ad timing statics and the
 * UI's no-thanks delay. Each read sits in its own empty catch, so a failing key leaves only that
 * target at its earlier value.
 */
using UnityEngine;
using UnityEngine.UI;
using Firebase;
using Firebase.RemoteConfig;

public class TestManager : MonoBehaviour
{
    public float playerSpeed;
    public float rotationLimit;
    public float initialAgentSize;
    
    public void SetFirebaseValues()
    {
        try
        {
            playerSpeed = (float) FirebaseRemoteConfig.GetValue("player_speed").DoubleValue / 100f;
        }
        catch
        {}
        
        try
        {
            // The value is cast to int before dividing, so 25.7 becomes 25 and then 2.5.
            rotationLimit = (int) FirebaseRemoteConfig.GetValue("rotation_limit").DoubleValue / 10f;
        }
        catch
        {}
        
        initialAgentSize = 0.5f;
        
        try
        {
            AdManager.defaultAdInterval = (float) FirebaseRemoteConfig.GetValue("interstitial_cooldown").DoubleValue;
        }
        catch{}
        
        try
        {
            AdManager.remoteInitialNoAd = (int) FirebaseRemoteConfig.GetValue("initial_noad").DoubleValue;
        }
        catch{}
        
        try
        {
            GameManager.instance.uiManager.noThanksDelay = (float) FirebaseRemoteConfig.GetValue("no_thanks_delay").DoubleValue;
            // The delay is forced to 0 when it is negative or when SaveLoadManager.hasNoAds()
            // returns true.
            if (GameManager.instance.uiManager.noThanksDelay < 0f || SaveLoadManager.hasNoAds())
            {
                GameManager.instance.uiManager.noThanksDelay = 0f;
            }
        }
        catch{}
    }
}
