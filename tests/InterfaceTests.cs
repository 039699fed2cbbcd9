/*
 * Drives the UI through named buttons and the frame loop. It covers admin toggling by tap counts
 * on the splash, panel fades and the camera swing, the game-over flash, sound toggling, the rating
 * flow with its store link and mail form, localised texts, and CustomButton press handling. Tap
 * clicks and then advances time so fades finish before A reads an Image's alpha. Rating state
 * lives in saved prefs, so later steps within one test depend on earlier ones.
 */
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Networking;
using UnityEngine.UI;
using Xunit;
using H = Harness;

public class InterfaceTests
{
    static UIManager UI => GameManager.instance.uiManager;
    static float A(string name) => H.Find<Image>(name).color.a;
    static void Tap(string name, float wait = 0.5f) { H.Click(name); PlayerLoop.Run(wait); }
    /// <summary>
    /// Clicks the three-tap button the given number of times, then the one-tap button once; that
    /// final tap is what acts on the count.
    /// </summary>
    static void Taps(int three) { for (int i = 0; i < three; i++) H.Click("btn_threeTap"); H.Click("btn_oneTap"); }

    [Fact]
    public void FourTapsThenOneTapToggleAdminRightsAndTheIndicatorColour()
    {
        H.Load("Splash");
        var indicator = H.Find("AdminIndicator");
        // Four taps then one give admin rights 55 and a white indicator. Repeating the sequence
        // sets rights back to the default 12 and turns the shown indicator red.
        Taps(4);
        Assert.Equal(55, SaveLoadManager.getAdminRights());
        Assert.True(indicator.activeSelf);
        Assert.Equal(Color.white, indicator.GetComponent<SpriteRenderer>().color);
        Taps(4);
        Assert.Equal(12, SaveLoadManager.getAdminRights());
        Assert.Equal(Color.red, indicator.GetComponent<SpriteRenderer>().color);
    }

    [Fact]
    public void ThreeTapsLeaveAdminRightsAloneAndResetTheCount()
    {
        H.Load("Splash");
        // Three taps do not toggle. The next sequence then counts one tap, not four, so the count
        // was reset.
        Taps(3);
        Taps(1);
        Assert.Equal(12, SaveLoadManager.getAdminRights());
        Assert.False(H.Find("AdminIndicator").activeSelf);
    }

    [Fact]
    public void PanelsFadeInAndOutAndTheGameOverFlashCallsBackOnce()
    {
        H.Load("Game");
        Tap("btn_settings");
        Assert.Equal(1, A("pnl_settings"), 2);
        Tap("btn_settings");
        Assert.Equal(0, A("pnl_settings"), 2);
        Assert.False(H.Find<Image>("pnl_settings").enabled);
        var cam = GameManager.instance.cameraController.transform;
        // After opening the market, the camera should sit within 2 units of the player position
        // offset by (9, 20, 12).
        var swung = H.Player.transform.position + new Vector3(9, 20, 12);
        Tap("btn_market", 3);
        Assert.Equal(1, A("pnl_market"), 2);
        Assert.Equal(0, A("pnl_menu"), 2);
        Assert.True((cam.position - swung).magnitude < 2);
        Tap("btn_closeMarket");
        Assert.Equal(0, A("pnl_market"), 2);
        Assert.Equal(1, A("pnl_menu"), 2);
        SaveLoadManager.setAllTimeBest(7);
        Tap("btn_openRestart");
        Assert.Equal("BEST: 7", H.Find<Text>("txt_allTimeBest0").text);
        // The restart and rate panels fade to an alpha of 0.9, not fully opaque.
        Assert.Equal(0.9f, A("pnl_restart"), 2);
        Tap("btn_rateUs");
        Assert.Equal(0.9f, A("pnl_rate"), 2);
        Tap("btn_closeRate");
        Assert.Equal(0, A("pnl_rate"), 2);
        int calls = 0;
        try
        {
            // gamOverAnimation sets time scale to 0.2 at once. The callback fires when the flash
            // ends, between 0.9 and 1.2 s of frame time, and not again after that.
            UI.gamOverAnimation(() => calls++);
            Assert.Equal(0.2f, Time.timeScale);
            PlayerLoop.Run(0.9f);
            Assert.True(UI.imgs.img_flash.enabled);
            Assert.Equal(0, calls);
            PlayerLoop.Run(0.3f);
            Assert.Equal(1, calls);
            Assert.False(UI.imgs.img_flash.enabled);
            PlayerLoop.Run(1);
            Assert.Equal(1, calls);
        }
        finally { UI.speedUpTimer(); }
        UI.setWelcomeTextHeight(3);
        // Height 3 puts the welcome text at world y 3, with x and z at 0.
        Assert.Equal(new Vector3(0, 3, 0), UI.txts.txt_welcome.transform.position);
    }

    [Fact]
    public void SoundButtonFlipsTheSavedStateMutesBothSourcesAndPlaysTheWinSound()
    {
        H.Load("Game");
        Tap("btn_settings");
        var s = GameManager.instance.soundManager;
        // Sound is off after the prefs wipe, so the first click turns it on, unmutes both sources
        // and plays the win clip on the others source.
        H.Click("btn_sound");
        Assert.True(SaveLoadManager.soundActive());
        Assert.False(s.collision.mute || s.others.mute);
        Assert.True(UI.imgs.img_soundWaves.gameObject.activeSelf);
        Assert.True(s.others.isPlaying);
        Assert.Equal(s.win, s.others.clip);
        H.Click("btn_sound");
        Assert.False(SaveLoadManager.soundActive());
        Assert.True(s.collision.mute && s.others.mute);
        Assert.False(UI.imgs.img_soundWaves.gameObject.activeSelf);
    }

    [Fact]
    public void WinAndColourSwapClipsPlayOnTheSecondSource()
    {
        H.Load("Game");
        var s = GameManager.instance.soundManager;
        s.PlayColorSwapSound();
        Assert.Equal(s.colorSwap, s.others.clip);
        Assert.True(s.others.isPlaying);
        // By 1.1 s later the colour-swap clip has finished playing.
        PlayerLoop.Run(1.1f);
        Assert.False(s.others.isPlaying);
        s.PlayWinSound();
        Assert.Equal(s.win, s.others.clip);
        Assert.True(s.others.isPlaying);
        // Neither call plays anything on the collision source.
        Assert.False(s.collision.isPlaying);
    }

    static string[] Stars() => Enumerable.Range(0, 5).Select(i => H.Find<Image>("btn_star" + i).sprite.name).ToArray();

    [Fact]
    public void RateFlowOpensTheStoreOrTheReviewFormAndMailsTheEscapedReview()
    {
        H.Load("Game");
        Tap("btn_rateUs");
        H.Click("btn_star4");
        // btn_star4 is the fifth star because indices start at 0. Rating with it opens the store
        // page built from Application.identifier and sets rate status 1.
        Assert.Contains("OpenURL: market://details?id=" + Application.identifier, H.Output(() => H.Click("btn_rate")));
        Assert.Equal(1, SaveLoadManager.getRateStatus());
        PlayerLoop.Run(0.5f);
        Tap("btn_rateUs");
        H.Click("btn_star1");
        // btn_star1 fills the first two stars, since indices start at 0.
        Assert.Equal(new[] { "StarFilled", "StarFilled", "StarEmpty", "StarEmpty", "StarEmpty" }, Stars());
        H.Click("btn_rate");
        Assert.True(H.Find("btn_submit").activeSelf && H.Find("inp_review").activeSelf);
        Assert.False(H.Find<Button>("btn_submit").interactable);
        H.Type("inp_review", "Too hard & slow");
        Assert.True(H.Find<Button>("btn_submit").interactable);
        var mail = H.Output(() => H.Click("btn_submit")).Trim();
        Assert.StartsWith("OpenURL: mailto:", mail);
        // Substring(9) skips the "OpenURL: " prefix, and the URL after it must contain no raw
        // spaces.
        Assert.DoesNotContain(" ", mail.Substring(9));
        Assert.Contains("?subject=", mail);
        // The body is URL-escaped with spaces as %20 rather than +, and it ends with an escaped
        // newline.
        Assert.Contains("&body=" + UnityWebRequest.EscapeURL("Too hard & slow").Replace("+", "%20") + "%0a", mail);
        PlayerLoop.Run(0.5f);
        Tap("btn_rateUs");
        H.Click("btn_star0");
        H.Click("btn_rate");
        // One star followed by rate leaves status 0. Closing the panel then sets status 1, fades
        // the panel out and hides the review input.
        Assert.Equal(0, SaveLoadManager.getRateStatus());
        Tap("btn_closeRate");
        Assert.Equal(1, SaveLoadManager.getRateStatus());
        Assert.Equal(0, A("pnl_rate"), 2);
        Assert.False(H.Find("inp_review").activeSelf);
    }

    [Fact]
    public void RateRulesThreeStarsReviewFourStarsStoreSubmitOnlyWithText()
    {
        H.Load("Game");
        Tap("btn_rateUs");
        H.Click("btn_star3");
        H.Click("btn_star2");
        // Clicking a lower star after a higher one lowers the selection, so the fourth star
        // empties again.
        Assert.Equal("StarEmpty", Stars()[3]);
        // Three stars (index 2) show the review input instead of opening the store.
        Assert.DoesNotContain("OpenURL", H.Output(() => H.Click("btn_rate")));
        Assert.True(H.Find("inp_review").activeSelf);
        H.Type("inp_review", "x");
        Assert.True(H.Find<Button>("btn_submit").interactable);
        H.Type("inp_review", "");
        Assert.False(H.Find<Button>("btn_submit").interactable);
        // After Rate and SwapRatePopupObjects(false), choosing index 3 (four stars) leads to a
        // store link again.
        GameManager.instance.rateManager.Rate();
        UI.SwapRatePopupObjects(false);
        PlayerLoop.Run(0.5f);
        H.Click("btn_star3");
        Assert.Contains("market://", H.Output(() => H.Click("btn_rate")));
    }

    [Fact]
    public void TextsAreChineseOnAChineseSystemAndEnglishOtherwise()
    {
        var before = CultureInfo.CurrentUICulture;
        try
        {
            // Texts follow CurrentUICulture at scene load, so each culture needs its own Load. The
            // culture the test started with is restored in finally.
            CultureInfo.CurrentUICulture = new CultureInfo("zh-CN");
            H.Load("Game");
            Assert.Equal("提交", H.Find("btn_submit").GetComponentInChildren<Text>().text);
            Assert.Equal("点击重启", UI.txts.txt_tapToRestart.text);
            CultureInfo.CurrentUICulture = new CultureInfo("en-US");
            H.Load("Game");
            Assert.Equal("SUBMIT", H.Find("btn_submit").GetComponentInChildren<Text>().text);
            Assert.Equal("TAP TO RESTART", UI.txts.txt_tapToRestart.text);
        }
        finally { CultureInfo.CurrentUICulture = before; }
    }

    [Fact]
    public void CustomButtonPressShiftsCancelsClicksAndIgnoresWhenNotInteractable()
    {
        H.Load("Game", admin: true);
        var bm = H.Find<BuildManager>("BuildManager");
        var b = H.Find<CustomButton>("dist2");
        var img = b.GetComponent<Image>();
        var label = b.transform.GetChild(0);
        var p = new PointerEventData(null);
        b.OnPointerDown(p);
        Assert.Equal("ButtonPressed", img.sprite.name);
        // Pressing swaps the sprite and moves the label down 10 units.
        Assert.Equal(-10, label.localPosition.y, 3);
        // Leaving before release restores the normal look but cancels the click, so sortTypeOrSeed
        // stays at -1.
        b.OnPointerExit(p);
        b.OnPointerUp(p);
        Assert.Equal("ButtonNormal", img.sprite.name);
        Assert.Equal(0, label.localPosition.y, 3);
        Assert.Equal(-1, bm.sortTypeOrSeed);
        b.OnPointerDown(p);
        b.OnPointerUp(p);
        Assert.Equal(-2, bm.sortTypeOrSeed);
        // A completed click on dist2 sets -2 and makes dist2 non-interactable, while dist1 shows
        // the normal sprite with its label unshifted.
        Assert.False(b.interactable);
        Assert.Equal("ButtonNormal", H.Find<Image>("dist1").sprite.name);
        Assert.Equal(0, H.Find("dist1").transform.GetChild(0).localPosition.y, 3);
        // Invoke acts like a click, setting -3. Afterwards dist3's presses, releases and Invoke
        // change neither the value nor the label, though its sprite shows pressed.
        H.Find<CustomButton>("dist3").Invoke();
        Assert.Equal(-3, bm.sortTypeOrSeed);
        var off = H.Find<CustomButton>("dist3");
        var y = off.transform.GetChild(0).localPosition.y;
        off.OnPointerDown(p);
        off.OnPointerUp(p);
        off.Invoke();
        Assert.Equal(-3, bm.sortTypeOrSeed);
        Assert.Equal(y, off.transform.GetChild(0).localPosition.y);
        Assert.Equal("ButtonPressed", off.GetComponent<Image>().sprite.name);
    }
}
