/*
 * Checks the game's small helpers: ad event logging, saved-setting defaults and persistence,
 * numeric, string and colour extensions, transform and component helpers, the image fill
 * coroutine, and how remote values overwrite test-manager and UI settings. Tests share statics and
 * run one at a time, so each resets state itself through PlayerPrefs.DeleteAll or Harness.Load.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using H = Harness;

public class HelperTests
{
    [Fact]
    public void AdEventsTrackTheirTokensAndLevelEventsAreParsedButNotTracked()
    {
        var tracked = H.Output(() =>
        {
            foreach (var e in new[] { "rewarded", "interstitial", "rewarded-click", "interstitial-click", "lvl12", "other" })
                AdjustManager.LogEvent(e);
        });
        // Only the four ad events print a tracking line, in the order logged; lvl12 and other add
        // nothing, so the capture is exactly these four lines.
        Assert.Equal(string.Join("", new[] { "REWARDED", "INTERSTITIAL", "REWARDED_CLICK", "INTERSTITIAL_CLICK" }
            .Select(t => "Adjust: trackEvent " + t + "_EVENT_TOKEN" + Environment.NewLine)), tracked);
        // A lvl prefix followed by non-digits throws, so level events are parsed as numbers even
        // though nothing is tracked for them.
        Assert.Throws<FormatException>(() => AdjustManager.LogEvent("lvlx"));
    }

    [Fact]
    public void SavedSettingsHaveTheirDefaultsAndASetValueIsWrittenToThePrefsFile()
    {
        PlayerPrefs.DeleteAll();
        Assert.False(SaveLoadManager.hasNoAds() || SaveLoadManager.isAdmin() || SaveLoadManager.soundActive() || SaveLoadManager.isDataSource());
        Assert.True(SaveLoadManager.vibrationActive());
        // Expected defaults, in order: custom level, admin rights, high-end flag, high score,
        // all-time best, rate status, last rate.
        Assert.Equal(new[] { 1, 12, 1, 0, 0, 1, 0 }, new[] { SaveLoadManager.getCustomLevel(), SaveLoadManager.getAdminRights(),
            SaveLoadManager.getHighEndDevice(), SaveLoadManager.getHighScore(), SaveLoadManager.getAllTimeBest(),
            SaveLoadManager.getRateStatus(), SaveLoadManager.getLastRate() });
        var order = SaveLoadManager.getSectionOrder().Split(',');
        // The default section order holds 65 entries, written as three-digit strings from 001 to
        // 065.
        Assert.Equal(65, order.Length);
        Assert.Equal(("001", "065"), (order[0], order[64]));
        Assert.Equal("||||||||,", SaveLoadManager.getCustomConfig());
        SaveLoadManager.setCustomConfig("30|40|20|90|10|50|75|25|3,20");
        SaveLoadManager.setSoundStatus(true);
        Assert.True(SaveLoadManager.soundActive());
        // Reading the file shows the config was written to PlayerPrefs.txt in the test output
        // directory.
        Assert.Contains("30|40|20|90|10|50|75|25|3,20", File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "PlayerPrefs.txt")));
    }

    [Fact]
    public void ValueHelpersBehaveAsTheirCommentsState()
    {
        // 2 to the 31st overflows int and wraps to a negative value; any number to the power 0
        // gives 1.
        Assert.Equal((1024, 1, true), (2.ToPowerOf(10), 5.ToPowerOf(0), 2.ToPowerOf(31) < 0));
        Assert.True(1f.IsBetween(1, 2) && 2f.IsBetween(1, 2) && (0.1f + 0.2f).IsBetween(0.3f, 1));
        Assert.False(2.1f.IsBetween(1, 2));
        // The int IsBetween includes the lower bound and excludes the upper one (0 is in, 5 is
        // out). The float version includes both ends and accepts 0.1 + 0.2 against 0.3.
        Assert.True(0.IsBetween(0, 5));
        Assert.False(5.IsBetween(0, 5));
        Assert.Equal(new[] { "a", "b" }, " a , b ".TrimSplit(','));
        // Empty input gives one empty entry, not an empty array.
        Assert.Equal(new[] { "" }, "".TrimSplit(','));
        // An empty string parses as 0, but non-numeric text or characters throw ArgumentException.
        Assert.Equal((0, 42, 7), ("".ToInt(), "42".ToInt(), '7'.ToInt()));
        Assert.Throws<ArgumentException>(() => "4x".ToInt());
        Assert.Throws<ArgumentException>(() => 'a'.ToInt());
        Assert.Equal((0f, 1.5f), ("".ToFloat(), 1.5f.ToString().ToFloat()));
        Assert.Throws<ArgumentException>(() => "x".ToFloat());
        // Hex 88 is 136, so #FF8800 gives green 136/255. The leading # is optional, and colour
        // names such as red are also accepted.
        var orange = new Color(1, 136 / 255f, 0);
        Assert.Equal(orange, "#FF8800".ToColor());
        Assert.Equal(orange, "FF8800".ToColor());
        Assert.Equal(Color.red, "red".ToColor());
        Assert.Throws<ArgumentException>(() => "zz".ToColor());
        Assert.Equal(new Color(1, 0, 0, 0.25f), Color.red.WithAlpha(0.25f));
    }

    [Fact]
    public void ObjectHelpersSetTransformsSizesComponentsAndFillImages()
    {
        H.Load("Game");
        // Two AudioSources on one object let the enable and disable helpers be checked on every
        // instance.
        var go = new GameObject("probe", typeof(AudioSource), typeof(AudioSource));
        var t = go.transform;
        t.SetLocalScaleX(2);
        t.SetLocalScaleY(3);
        t.SetLocalScaleZ(1);
        Assert.Equal(t.lossyScale, go.Size());
        Assert.Equal(new Vector3(2, 3, 1), go.Size());
        t.SetPositionX(1);
        t.SetLocalPositionY(2);
        t.SetPositionZ(1);
        t.AddPositionZ(2);
        t.AddPositionX(1);
        // Trace: x is set to 1, then +1 gives 2. Local y of 2 equals world y because the probe has
        // no parent. z is 1, then +2 gives 3.
        Assert.Equal(new Vector3(2, 2, 3), t.position);
        go.DisableComponents<AudioSource>();
        Assert.All(go.GetComponents(typeof(AudioSource)), c => Assert.False(((AudioSource)c).enabled));
        go.EnableComponents<AudioSource>();
        Assert.All(go.GetComponents(typeof(AudioSource)), c => Assert.True(((AudioSource)c).enabled));
        // Transform has no enabled property, and EnableComponents throws NullReferenceException
        // for it.
        Assert.Throws<NullReferenceException>(() => go.EnableComponents<Transform>());
        Assert.True(go.HasComponent<AudioSource>());
        Assert.False(go.HasComponent<Rigidbody>());
        var image = new GameObject("fill", typeof(RectTransform), typeof(Image)).GetComponent<Image>();
        // Fills from -1 to 2 at rate 1. After 0.5 s the fill reads about 0.5, and after 1.1 s in
        // total it is exactly 1. A rate of 0 makes the first MoveNext throw ArgumentException.
        GameManager.instance.StartCoroutine(image.fillRateCoroutine(-1, 2, 1));
        PlayerLoop.Run(0.5f);
        Assert.Equal(0.5f, image.fillAmount, 1);
        PlayerLoop.Run(0.6f);
        Assert.Equal(1, image.fillAmount);
        Assert.Throws<ArgumentException>(() => image.fillRateCoroutine(0, 1, 0).MoveNext());
    }

    [Fact]
    public void RemoteValuesResetTheInitialSizeAndNoAdsZeroesTheNoThanksDelay()
    {
        H.Load("Game");
        var tm = GameManager.instance.testManager;
        var ui = GameManager.instance.uiManager;
        // Every field starts at 9, so each assertion proves SetFirebaseValues overwrote it.
        tm.playerSpeed = tm.rotationLimit = tm.initialAgentSize = ui.noThanksDelay = 9;
        tm.SetFirebaseValues();
        Assert.Equal((0.3f, 4f, 0.5f, 2f), (tm.playerSpeed, tm.rotationLimit, tm.initialAgentSize, ui.noThanksDelay));
        Assert.Equal((45f, 1), (AdManager.defaultAdInterval, AdManager.remoteInitialNoAd));
        // With no-ads set, the same call makes the no-thanks delay 0 instead of 2.
        SaveLoadManager.setNoAds(1);
        tm.SetFirebaseValues();
        Assert.Equal(0, ui.noThanksDelay);
    }
}
