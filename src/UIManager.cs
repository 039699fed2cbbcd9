/*
 * Shows and hides panels by fading every Image and Text under them with DOTween and switching
 * their buttons and sliders. It also handles time scale, the game-over flash, the market and
 * settings panels and sound. setActivePanel starts one coroutine for each child. A child is
 * enabled before it fades in and disabled only after a fade-out ends. Fade times are multiplied by
 * Time.timeScale, so they last the same real time while the game is slowed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine;
using DG.Tweening;
using System;

public class UIManager : MonoBehaviour
{
    #region Public Types

    [Serializable]
    public class Texts
    {
        public Text txt_lvlStart, txt_lvlEnd, txt_timer, txt_restartStage, txt_continueStage, txt_csvCode, txt_review, txt_rate, txt_tapToRestart,
        txt_continueQ, txt_levelCompleted, txt_score, txt_allTimeBest0, txt_allTimeBest1;
        public TextMesh txt_welcome, line25, line50, line75, bestLine, successRate, swipeText;
    }
    [Serializable]
    public class Buttons
    {
        public Button btn_noAds, btn_restorePurchase, btn_buildMode, btn_submit, btn_rate, btn_continue, btn_noThanks;
    }
    [Serializable]
    public class InputFields
    {
        public InputField inp_review;
    }
    [Serializable]
    public class Images
    {
        public Image img_bar, img_flash, img_continueCountDownBar, img_vibrationLine, img_soundWaves;
    }
    [Serializable]
    public class Sliders
    {
        public Slider sld_vibration, sld_sound;
    }
    [Serializable]
    public class Panels
    {
        public GameObject pnl_menu, pnl_restart, pnl_continue, pnl_rate, pnl_inGame, pnl_market, pnl_settings;
    }

    #endregion

    public float noThanksDelay = 2;
    public Buttons btns;
    public Images imgs;
    public Texts txts;
    public InputFields inps;
    public Sliders slds;
    public Panels panels;

    private void Start()
    {
        LocalizationManager.SetPermaTexts();

        // A slider keeps its scene value unless saved settings say otherwise: vibration is set to
        // 0 only when it is off, and sound is set to 1 only when it is on.
        if (!SaveLoadManager.vibrationActive()) slds.sld_vibration.value = 0;

        if (SaveLoadManager.soundActive()) slds.sld_sound.value = 1;

        GameManager.instance.score = SaveLoadManager.getHighScore();
    }

    public void startGameAnim()
    {
        setActivePanel(panels.pnl_menu, false);
    }

    public void openMenu()
    {
        setActivePanel(panels.pnl_menu, true);
    }

    /// <summary>
    /// The panel's own background Image fades to bg_a when shown, while its children fade to 1. The
    /// restart and rate panels pass 0.9, so their backdrop stays slightly see-through. Hiding fades
    /// everything to alpha 0.
    /// </summary>
    public void setActivePanel(GameObject pnl, bool isActive, float bg_a = 1f)
    {
        foreach (var b in pnl.GetComponentsInChildren<CustomButton>(true))
            StartCoroutine(ActivateButton(b, isActive));

        foreach (var s in pnl.GetComponentsInChildren<Slider>(true))
            StartCoroutine(ActivateSlider(s,isActive));

        var images = new List<Image>(pnl.GetComponentsInChildren<Image>(true));
        var bg = pnl.GetComponent<Image>();

        foreach (var i in images)
            StartCoroutine(ActivateImage(i,isActive, bg, bg_a));

        var texts = new List<Text>(pnl.GetComponentsInChildren<Text>(true));

        if (texts.Count > 0)
            foreach (var t in texts)
                StartCoroutine(ActivateText(t,isActive));
    }

    IEnumerator ActivateButton(CustomButton b, bool isActive)
    {

        // WaitForSeconds counts scaled time. With a delay of 2 at timeScale 0.2, it waits 0.4
        // scaled seconds, which is still 2 real seconds.
        if (b.name == "btn_noThanks" && isActive == true)
            yield return new WaitForSeconds(noThanksDelay * Time.timeScale);
        
        b.enabled |= isActive;
    }

    IEnumerator ActivateSlider(Slider b, bool isActive)
    {
        // Input is switched at once, while the look fades over the tween.
        b.interactable = isActive;

        b.enabled |= isActive;

        var finalColor = new Color(b.image.color.r, b.image.color.g, b.image.color.b, isActive ? 1 : 0);

        b.image.DOColor(finalColor, 0.45f * Time.timeScale).OnComplete(() => b.enabled &= isActive);
        yield break;
    }

    IEnumerator ActivateImage(Image i, bool isActive, Image bg, float bg_a)
    {
        if (i.name == "btn_noThanks" && isActive == true)
            yield return new WaitForSeconds(noThanksDelay * Time.timeScale);

        // `|=` turns the Image on before a fade-in. The `&=` in OnComplete turns it off only after
        // a fade-out and leaves it as it is after a fade-in.
        i.enabled |= isActive;

        Color finalColor = new Color(i.color.r, i.color.g, i.color.b, isActive ? 1 : 0);

        // Only the panel's own background uses bg_a, and only when it is being shown.
        if (i == bg && isActive)
            finalColor.a = bg_a;

        i.DOColor(finalColor, 0.45f * Time.timeScale).OnComplete(() => i.enabled &= isActive);
    }

    IEnumerator ActivateText(Text t, bool isActive)
    {
        // The check uses the parent's name because this label sits under the no-thanks button.
        if (t.transform.parent.name == "btn_noThanks" && isActive == true)
            yield return new WaitForSeconds(noThanksDelay * Time.timeScale);

        t.enabled |= isActive;

        Color finalColor = new Color(t.color.r, t.color.g, t.color.b, isActive ? 1f : 0f);

        t.DOColor(finalColor, 0.45f * Time.timeScale).OnComplete(() => t.enabled &= isActive);
    }

    /// <summary>
    /// Sets the local z to 0 and keeps the local x and y.
    /// </summary>
    public void PreserveZ(Transform transform)
    {
        var pos = transform.localPosition;
        pos.z = 0;
        transform.localPosition = pos;
    }

    public void setWelcomeTextHeight(float f)
    {
        // The text goes to world y f with x 0, then its local z is set to 0.
        txts.txt_welcome.gameObject.transform.position = Vector2.up * f;
        PreserveZ(txts.txt_welcome.gameObject.transform);
    }

    public void gamOverAnimation(Action onComplete)
    {
        // Time runs at 0.2, so a 0.2-second scaled fade takes about one real second. Afterwards
        // the flash is reset to opaque white for next time, and onComplete runs. Normal speed
        // comes back only through speedUpTimer.
        slowDownTimer();

        imgs.img_flash.enabled = true;
        imgs.img_flash.DOColor(new Color(0.6f,0.6f,0.6f,0), 1f * Time.timeScale).OnComplete(() =>
        {
            imgs.img_flash.enabled = false;
            imgs.img_flash.color = Color.white;
            onComplete();
        });
    }

    public void slowDownTimer()
    {
        // fixedDeltaTime shrinks with timeScale so physics steps stay as frequent in real time.
        // Because it is multiplied, each further call before speedUpTimer shrinks it again, and
        // speedUpTimer sets it back to 0.02.
        Time.timeScale = 0.2f;
        Time.fixedDeltaTime *= 0.2f;
    }
    
    public void speedUpTimer()
    {
        Time.timeScale = 1;
        Time.fixedDeltaTime = 0.02f;
    }

    public void openMarketPanel()
    {
        setActivePanel(panels.pnl_menu, false);
        setActivePanel(panels.pnl_market, true);

        // The camera controller is off while its SetMarketAngle coroutine moves the view.
        // closeMarketPanel turns it back on, stops that coroutine by the same name and resets the
        // camera.
        GameManager.instance.cameraController.enabled = false;
        GameManager.instance.cameraController.StartCoroutine("SetMarketAngle");
    }

    public void closeMarketPanel()
    {
        setActivePanel(panels.pnl_menu, true);
        setActivePanel(panels.pnl_market, false);

        GameManager.instance.cameraController.enabled = true;
        GameManager.instance.cameraController.StopCoroutine("SetMarketAngle");
        GameManager.instance.cameraController.SetInitialLocation();
    }

    public void openRestartPanel()
    {
        txts.txt_allTimeBest0.text = LocalizationManager.Best + ": " + SaveLoadManager.getAllTimeBest();
        setActivePanel(panels.pnl_restart, true, 0.9f);
    }

    public void openSettingsPanel()
    {
        // The background Image's enabled flag tells whether the panel is showing, so this call
        // flips it.
        setActivePanel(panels.pnl_settings, !panels.pnl_settings.GetComponent<Image>().enabled);
    }

    public void closeSettingsPanel()
    {
        setActivePanel(panels.pnl_settings, false);
    }

    public void openRatePanel()
    {
        setActivePanel(panels.pnl_rate, true, 0.9f);
    }

    public void closeRatePanel()
    {
        setActivePanel(panels.pnl_rate, false);
    }

    public void toggleSoundWithButton()
    {
        // The new state is the opposite of the saved one. Both audio sources follow it, and the
        // win sound plays only when sound is turned on.
        bool a = !SaveLoadManager.soundActive();

        imgs.img_soundWaves.gameObject.SetActive(a);
        GameManager.instance.soundManager.collision.mute = !a;
        GameManager.instance.soundManager.others.mute = !a;

        SaveLoadManager.setSoundStatus(a);

        if (a == true)
        {
            GameManager.instance.soundManager.PlayWinSound();
        }
    }

    public void SwapRatePopupObjects(bool isReview)
    {
        btns.btn_submit.gameObject.SetActive(isReview);
        btns.btn_rate.gameObject.SetActive(!isReview);

        inps.inp_review.text = "";
        inps.inp_review.gameObject.SetActive(isReview);
        txts.txt_rate.gameObject.SetActive(!isReview);
        txts.txt_review.gameObject.SetActive(isReview);

        // Both buttons start out non-interactable, whichever one is shown.
        btns.btn_submit.interactable = false;
        btns.btn_rate.interactable = false;
    }
}
