/*
 * Static wrappers over PlayerPrefs, with one get/set pair per stored setting. Each getter supplies
 * the value returned when the key has never been written, and booleans are stored as 1 or 0.
 * PlayerPrefs.Save is not called here.
 */
using UnityEngine;

public class SaveLoadManager : MonoBehaviour
{
    public static bool hasNoAds() { return PlayerPrefs.GetInt("noAds", 0) == 1; }
    public static void setNoAds(int i) { PlayerPrefs.SetInt("noAds", i); }

    public static void setCustomLevel(int i) { PlayerPrefs.SetInt("customLevel", i); }
    public static int getCustomLevel() { return PlayerPrefs.GetInt("customLevel", 1); }

    public static void setAdminRights(int i) { PlayerPrefs.SetInt("admRights", i); }
    /// <summary>
    /// With nothing stored the value is 12, so isAdmin stays false until 55 has been written.
    /// </summary>
    public static int getAdminRights() { return PlayerPrefs.GetInt("admRights", 12); }

    public static void setHighEndDevice(int i) { PlayerPrefs.SetInt("highEnd", i); }
    /// <summary>
    /// Defaults to 1, but QualityController writes 0 when it starts its test, so the default only
    /// applies before that runs.
    /// </summary>
    public static int getHighEndDevice() { return PlayerPrefs.GetInt("highEnd", 1); }

    public static bool isAdmin() { return getAdminRights() == 55; }

    public static void setHighScore(int i) { PlayerPrefs.SetInt("highscore", i); }
    public static int getHighScore() { return PlayerPrefs.GetInt("highscore", 0); }

    public static void setAllTimeBest(int i) { PlayerPrefs.SetInt("atb", i); }
    public static int getAllTimeBest() { return PlayerPrefs.GetInt("atb", 0); }

    public static void setRateStatus(int i) { PlayerPrefs.SetInt("rate", i); }
    /// <summary>
    /// Returns 1 when the key has never been set.
    /// </summary>
    public static int getRateStatus() { return PlayerPrefs.GetInt("rate", 1); }

    public static void setLastRate(int lastRate) { PlayerPrefs.SetInt("lastRate", lastRate); }
    public static int getLastRate() { return PlayerPrefs.GetInt("lastRate", 0); } // Assume first time rate if lastRate is not set

    /// <summary>
    /// Random.Range with int arguments excludes the upper bound, so the stored value is 0 to 99.
    /// </summary>
    public static void randomizeDataLevel() { PlayerPrefs.SetInt("dataLevel", Random.Range(0, 100)); } 
    public static bool isDataSource() {
        // True for 3, 23, 43, 63 and 83, five of the hundred possible values. An unset key reads 0
        // and gives false.
        return PlayerPrefs.GetInt("dataLevel", 0) % 20 == 3;
    }

    public static void setVibrationStatus(bool b) { PlayerPrefs.SetInt("vibration", (b ? 1 : 0)); }
    /// <summary>
    /// Vibration defaults to on, while sound below defaults to off.
    /// </summary>
    public static bool vibrationActive() { return PlayerPrefs.GetInt("vibration", 1) == 1; }

    public static void setSoundStatus(bool b) { PlayerPrefs.SetInt("sound", (b ? 1 : 0)); }
    public static bool soundActive() { return PlayerPrefs.GetInt("sound", 0) == 1; }

    public static void setSectionOrder(string order) { PlayerPrefs.SetString("order", order); }
    /// <summary>
    /// The default order lists 65 three-digit entries, 001 to 065, separated by commas.
    /// </summary>
    public static string getSectionOrder() { return PlayerPrefs.GetString("order", "001,002,003,004,005,006,007,008,009,010,011,012,013,014,015,016,017,018,019,020,021,022,023,024,025,026,027,028,029,030,031,032,033,034,035,036,037,038,039,040,041,042,043,044,045,046,047,048,049,050,051,052,053,054,055,056,057,058,059,060,061,062,063,064,065"); }

    public static void setCustomConfig(string config) { PlayerPrefs.SetString("config", config); }
    /// <summary>
    /// The default config string is returned unchanged when none has been stored.
    /// </summary>
    public static string getCustomConfig() { return PlayerPrefs.GetString("config", "||||||||,"); }
}
