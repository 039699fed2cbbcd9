/*
 * Turns a game event name into an Adjust event token and tracks it through the Adjust SDK.
 * LogEvent is the entry point, and GetToken does the lookup.
 */
using System.Collections.Generic;
using UnityEngine;

public class AdjustManager : MonoBehaviour
{
    public static void LogEvent(string str)
    {
        var finalToken = GetToken(str);

        // An empty token means the name is unknown or is a level event, so nothing is sent.
        if (finalToken == string.Empty)
            return;

        com.adjust.sdk.Adjust.trackEvent(new com.adjust.sdk.AdjustEvent(finalToken));
    }

    private static string GetToken(string str)
    {
        var finalToken = string.Empty;

        //shows level at the end
        if (str.Substring(0, 3) == "lvl")
        {
            int.Parse(str.Remove(0, 3));
            finalToken = string.Empty;
        }
        else
        {
            // Matching is exact and case-sensitive. For example, "rewarded-click" gets its click
            // token, but "Rewarded" falls to default and is dropped.
            switch (str)
            {
                case "rewarded":
                    finalToken = "REWARDED_EVENT_TOKEN";
                    break;
                case "interstitial":
                    finalToken = "INTERSTITIAL_EVENT_TOKEN";
                    break;
                case "rewarded-click":
                    finalToken = "REWARDED_CLICK_EVENT_TOKEN";
                    break;
                case "interstitial-click":
                    finalToken = "INTERSTITIAL_CLICK_EVENT_TOKEN";
                    break;
                default:
                    finalToken = string.Empty;
                    break;
            }
        }

        return finalToken;
    }
}
