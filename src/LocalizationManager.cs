/*
 * Supplies UI strings in Chinese or English, chosen by the device's system language, and writes
 * the fixed ones into the rating, continue and level-complete widgets held by the game's UI
 * manager. Every property re-reads Application.systemLanguage on each get. It maps the three
 * Chinese language values to Chinese text and every other language to English. SetPermaTexts
 * copies its strings into the widgets once per call, so those labels only pick up a language
 * change when it is called again.
 */
using UnityEngine;
using UnityEngine.UI;

public class LocalizationManager : MonoBehaviour
{
    /// <summary>
    /// GameManager.instance, its uiManager and the button, input and text references must exist
    /// before this call, since each line dereferences them directly.
    /// </summary>
    public static void SetPermaTexts()
    {
        // Each button label is the first Text component that GetComponentInChildren finds under
        // that button.
        GameManager.instance.uiManager.btns.btn_rate.GetComponentInChildren<Text>().text = RateIt;
        GameManager.instance.uiManager.btns.btn_submit.GetComponentInChildren<Text>().text = Submit;
        GameManager.instance.uiManager.btns.btn_continue.GetComponentInChildren<Text>().text = Continue;
        GameManager.instance.uiManager.btns.btn_noThanks.GetComponentInChildren<Text>().text = NoThanks;
        // The review field's placeholder graphic must carry a Text component, whose hint becomes
        // the LetUsKnow string.
        GameManager.instance.uiManager.inps.inp_review.placeholder.GetComponent<Text>().text = LetUsKnow;

        GameManager.instance.uiManager.txts.txt_levelCompleted.text = LevelCompleted;
        // Reuses the Continue string with " ?" appended, giving "CONTINUE ?" in English.
        GameManager.instance.uiManager.txts.txt_continueQ.text = Continue + " ?";
        GameManager.instance.uiManager.txts.txt_review.text = MakeItBetter;
        GameManager.instance.uiManager.txts.txt_rate.text = EnjoyingTheGame;
        GameManager.instance.uiManager.txts.txt_tapToRestart.text = TapToRestart;
    }

    /// <summary>
    /// Both variants end with a space, so a number can be appended directly: Stage + 7 gives "STAGE
    /// 7".
    /// </summary>
    public static string Stage
    {
        get
        {
            SystemLanguage lang = Application.systemLanguage;
            switch (lang)
            {
                // Chinese, ChineseSimplified and ChineseTraditional all fall through to the same
                // Chinese string. Every property below repeats this three-case pattern.
                case (SystemLanguage.ChineseSimplified):
                case (SystemLanguage.Chinese):
                case (SystemLanguage.ChineseTraditional): return "水平 ";
                // Any other language, including English and values Unity cannot identify, gets the
                // English text.
                default: return "STAGE ";
            }
        }
    }

    public static string SwipeToStart
    {
        get
        {
            SystemLanguage lang = Application.systemLanguage;
            switch (lang)
            {
                case (SystemLanguage.ChineseSimplified):
                case (SystemLanguage.Chinese):
                case (SystemLanguage.ChineseTraditional): return "滑动开始";
                // The English text here is lower case, unlike most other labels.
                default: return "swipe to start";
            }
        }
    }

    public static string Continue
    {
        get
        {
            SystemLanguage lang = Application.systemLanguage;
            switch (lang)
            {
                case (SystemLanguage.ChineseSimplified):
                case (SystemLanguage.Chinese):
                case (SystemLanguage.ChineseTraditional): return "继续";
                default: return "CONTINUE";
            }
        }
    }

    public static string NoThanks
    {
        get
        {
            SystemLanguage lang = Application.systemLanguage;
            switch (lang)
            {
                case (SystemLanguage.ChineseSimplified):
                case (SystemLanguage.Chinese):
                case (SystemLanguage.ChineseTraditional): return "不用了, 谢谢";
                default: return "No, Thanks!";
            }
        }
    }

    public static string NoAds
    {
        get
        {
            SystemLanguage lang = Application.systemLanguage;
            switch (lang)
            {
                case (SystemLanguage.ChineseSimplified):
                case (SystemLanguage.Chinese):
                case (SystemLanguage.ChineseTraditional): return "无广告";
                // The newline splits the English label over two lines, while the Chinese label
                // stays on one line.
                default: return "NO\nADS";
            }
        }
    }

    public static string Vibration
    {
        get
        {
            SystemLanguage lang = Application.systemLanguage;
            switch (lang)
            {
                case (SystemLanguage.ChineseSimplified):
                case (SystemLanguage.Chinese):
                case (SystemLanguage.ChineseTraditional): return "振动";
                default: return "VIBRATION";
            }
        }
    }

    public static string Sound
    {
        get
        {
            SystemLanguage lang = Application.systemLanguage;
            switch (lang)
            {
                case (SystemLanguage.ChineseSimplified):
                case (SystemLanguage.Chinese):
                case (SystemLanguage.ChineseTraditional): return "声音";
                default: return "SOUND";
            }
        }
    }

    public static string RestorePurchase
    {
        get
        {
            SystemLanguage lang = Application.systemLanguage;
            switch (lang)
            {
                case (SystemLanguage.ChineseSimplified):
                case (SystemLanguage.Chinese):
                case (SystemLanguage.ChineseTraditional): return "恢复购买";
                default: return "RESTORE PURCHASE";
            }
        }
    }
    public static string TapToRestart
    {
        get
        {
            SystemLanguage lang = Application.systemLanguage;
            switch (lang)
            {
                case (SystemLanguage.ChineseSimplified):
                case (SystemLanguage.Chinese):
                case (SystemLanguage.ChineseTraditional): return "点击重启";
                default: return "TAP TO RESTART";
            }
        }
    }

    public static string LevelCompleted
    {
        get
        {
            SystemLanguage lang = Application.systemLanguage;
            switch (lang)
            {
                case (SystemLanguage.ChineseSimplified):
                case (SystemLanguage.Chinese):
                case (SystemLanguage.ChineseTraditional): return "完成水平!";
                default: return "LEVEL COMPLETE!";
            }
        }
    }
    public static string RateIt
    {
        get
        {
            SystemLanguage lang = Application.systemLanguage;
            switch (lang)
            {
                case (SystemLanguage.ChineseSimplified):
                case (SystemLanguage.Chinese):
                case (SystemLanguage.ChineseTraditional): return "评分!";
                default: return "RATE IT!";
            }
        }
    }
    public static string Submit
    {
        get
        {
            SystemLanguage lang = Application.systemLanguage;
            switch (lang)
            {
                case (SystemLanguage.ChineseSimplified):
                case (SystemLanguage.Chinese):
                case (SystemLanguage.ChineseTraditional): return "提交";
                default: return "SUBMIT";
            }
        }
    }
    public static string Best
    {
        get
        {
            SystemLanguage lang = Application.systemLanguage;
            switch (lang)
            {
                case (SystemLanguage.ChineseSimplified):
                case (SystemLanguage.Chinese):
                case (SystemLanguage.ChineseTraditional): return "最好";
                default: return "BEST";
            }
        }
    }

    /// <summary>
    /// Used by SetPermaTexts as the placeholder hint of the review input field.
    /// </summary>
    public static string LetUsKnow
    {
        get
        {
            SystemLanguage lang = Application.systemLanguage;
            switch (lang)
            {
                case (SystemLanguage.ChineseSimplified):
                case (SystemLanguage.Chinese):
                case (SystemLanguage.ChineseTraditional): return "让我们知道出了什么问题，我们将继续努力。";
                default: return "Let us know what went wrong and we will work on it.";
            }
        }
    }

    public static string MakeItBetter
    {
        get
        {
            SystemLanguage lang = Application.systemLanguage;
            switch (lang)
            {
                case (SystemLanguage.ChineseSimplified):
                case (SystemLanguage.Chinese):
                case (SystemLanguage.ChineseTraditional): return "我们怎样才能让它变得更好?";
                default: return "How can we make it better?";
            }
        }
    }

    public static string EnjoyingTheGame
    {
        get
        {
            SystemLanguage lang = Application.systemLanguage;
            switch (lang)
            {
                case (SystemLanguage.ChineseSimplified):
                case (SystemLanguage.Chinese):
                // Both variants contain Unity rich-text size tags, so the star hint renders at
                // size 40 only in a Text with rich text enabled. The newline puts that hint below
                // the question.
                case (SystemLanguage.ChineseTraditional): return "享受比赛?\n<size=40>(选择1-5星)</size>";
                default: return "Enjoying the game?\n<size=40>(Select 1-5 stars)</size>";
            }
        }
    }
}
