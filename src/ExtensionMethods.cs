/*
 * Adds stateless extension helpers used across the game: integer power and range checks, string
 * trimming, splitting and conversions that throw with a caller-supplied hint, and color parsing.
 * It also adds per-axis Transform setters, size measurement, bulk enabling of behaviours and a
 * coroutine that animates an Image fill. Size and the component toggles build on HasComponent and
 * GetComponents. A small MonoBehaviour that draws a smoothed frame time and frame rate label sits
 * alongside.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;

public static class ExtensionMethods
{
    /// <summary>
    /// Multiplies input by itself power times starting from 1, so 3.ToPowerOf(4) is 81; a zero or
    /// negative power skips the loop and gives 1, and large results wrap silently in the default
    /// unchecked context.
    /// </summary>
    public static int ToPowerOf(this int input, int power)
    {
        int product = 1;

        for (int i = 0; i < power; i++)
        {
            product *= input;
        }

        return product;
    }

	/// <summary>
	/// Inclusive on both ends, with Mathf.Approximately adding a tiny tolerance so values that
	/// float rounding puts just outside min or max still count.
	/// </summary>
	public static bool IsBetween(this float value, float min, float max)
	{
		return (
			(value > min || Mathf.Approximately(value, min)) &&
			(value < max || Mathf.Approximately(value, max))
		);
	}

	/// <summary>
	/// Unlike the float overload, min is inclusive and max exclusive: 5.IsBetween(0, 5) is false
	/// while 0.IsBetween(0, 5) is true.
	/// </summary>
	public static bool IsBetween(this int value, int min, int max)
	{
		return (
			(value > min || value == min) &&
			(value < max)
		);
	}

	/// <summary>
	/// Trims the whole string before splitting so outer whitespace never pads the first or last
	/// piece, then trims each piece: " a , b " split on ',' gives ["a", "b"], and an empty input
	/// gives one empty string.
	/// </summary>
	public static string[] TrimSplit(this string s, char separator)
	{
		string[] values = s.Trim().Split(separator);

		for (int i=0; i<values.Length; i++)
		{
			values[i] = values[i].Trim();
		}

		return values;
	}

    /// <summary>
    /// Only the first character changes, using the current culture's uppercase rule; an empty
    /// string comes back as is.
    /// </summary>
    public static string UppercaseFirstLetter(this string s)
    {
        if (s.Length > 0)
        {
            char[] arrayField = s.ToCharArray();
            arrayField[0] = char.ToUpper(arrayField[0]);
            return new string(arrayField);
        }
        return s;
    }

    /// <summary>
    /// Char.GetNumericValue returns -1 for characters with no numeric value, which becomes an
    /// ArgumentException naming the character and crashInfo; fractional values are truncated by the
    /// cast, so '½' yields 0.
    /// </summary>
    public static int ToInt(this char c, string crashInfo = "no additional info")
    {
        if ((int)Char.GetNumericValue(c) == -1)
        {
            throw new ArgumentException(
                "Invalid conversion: char ('" + c + "') to int (" + crashInfo + ")"
            );
        }
        else
        {
            return (int)Char.GetNumericValue(c);
        }
    }

    /// <summary>
    /// An empty string maps to 0 instead of throwing, while other text that Int32.TryParse rejects
    /// under the current culture, such as "1.5" or "12a", raises ArgumentException carrying
    /// crashInfo.
    /// </summary>
    public static int ToInt(this string s, string crashInfo = "no additional info")
    {
        if (s.Length < 1)
        {
            return 0;
        }

        int value;
        if (!Int32.TryParse(s, out value))
        {
            throw new ArgumentException(
                "Invalid conversion: string (\"" + s + "\") to int (" + crashInfo + ")"
            );
        }

        return value;
    }

    /// <summary>
    /// Empty gives 0 and unparsable text throws, as in the string ToInt; Single.TryParse follows
    /// the current culture, so whether "1.5" or "1,5" parses depends on the device locale.
    /// </summary>
    public static float ToFloat(this string s, string crashInfo = "no additional info")
    {
        if (s.Length < 1)
        {
            return 0;
        }

        float value;
        if (!Single.TryParse(s, out value))
        {
            throw new ArgumentException(
                "Invalid conversion: string (\"" + s + "\") to int (" + crashInfo + ")"
            );
        }

        return value;
    }

    /// <summary>
    /// Tries the text as given, which covers color names and #-prefixed hex, then retries with '#'
    /// prepended so bare hex such as "FF8800" also parses; when both fail it throws.
    /// </summary>
    public static Color ToColor(this string s)
    {
        Color value = Color.white;
        if (ColorUtility.TryParseHtmlString(s, out value))
        {
            return value;
        }
        else if(ColorUtility.TryParseHtmlString("#" + s, out value))
        {
            return value;
        }
        else
        {
            throw new ArgumentException(
                "Invalid conversion: string (\"" + s + "\") to color"
            );
        }
    }

    /// <summary>
    /// Color is a struct, so this returns a new value with only alpha replaced and the caller's
    /// color is untouched.
    /// </summary>
    public static Color WithAlpha(this Color color, float alpha)
    {
        return (new Color(color.r, color.g, color.b, alpha));
    }

    // Transform
    public static void SetLocalScaleX(this Transform transform, float x)
    {
        // Transform properties return Vector3 copies, so each setter below reads the vector,
        // changes one axis and writes the whole vector back; assigning transform.localScale.x
        // directly would not compile.
        Vector3 ls = transform.localScale;
        ls.x = x;
        transform.localScale = ls;
    }

    public static void SetLocalScaleY(this Transform transform, float y)
    {
        Vector3 ls = transform.localScale;
        ls.y = y;
        transform.localScale = ls;
    }

    public static void SetLocalScaleZ(this Transform transform, float z)
    {
        Vector3 ls = transform.localScale;
        ls.z = z;
        transform.localScale = ls;
    }

    public static void SetPositionX(this Transform transform, float x)
    {
        Vector3 pos = transform.position;
        pos.x = x;
        transform.position = pos;
    }

    public static void SetPositionY(this Transform transform, float y)
    {
        Vector3 pos = transform.position;
        pos.y = y;
        transform.position = pos;
    }

    public static void SetPositionZ(this Transform transform, float z)
    {
        Vector3 pos = transform.position;
        pos.z = z;
        transform.position = pos;
    }

    public static void SetLocalPositionX(this Transform transform, float x)
    {
        Vector3 lp = transform.localPosition;
        lp.x = x;
        transform.localPosition = lp;
    }

    public static void SetLocalPositionY(this Transform transform, float y)
    {
        Vector3 lp = transform.localPosition;
        lp.y = y;
        transform.localPosition = lp;
    }

    public static void SetLocalPositionZ(this Transform transform, float z)
    {
        Vector3 lp = transform.localPosition;
        lp.z = z;
        transform.localPosition = lp;
    }

    public static void AddPositionX(this Transform transform, float x)
    {
        // The Add variants offset the world position along one axis instead of replacing it.
        Vector3 pos = transform.position;
        pos.x += x;
        transform.position = pos;
    }

    public static void AddPositionY(this Transform transform, float y)
    {
        Vector3 pos = transform.position;
        pos.y += y;
        transform.position = pos;
    }

    public static void AddPositionZ(this Transform transform, float z)
    {
        Vector3 pos = transform.position;
        pos.z += z;
        transform.position = pos;
    }

    // GameObject
    public static Vector3 Size(this GameObject go)
    {
        // Checks a SpriteRenderer first, then a MeshRenderer, then a 3D collider, then a 2D
        // collider; each returns world-space axis-aligned bounds, so rotation enlarges the result.
        if (go.HasComponent<SpriteRenderer>())
        {
            return (go.GetComponent<SpriteRenderer>().bounds.size);
        }
        else if (go.HasComponent<MeshRenderer>())
        {
            return (go.GetComponent<MeshRenderer>().bounds.size);
        }
        else if (go.HasComponent<Collider>())
        {
            return (go.GetComponent<Collider>().bounds.size);
        }
        else if (go.HasComponent<Collider2D>())
        {
            return (go.GetComponent<Collider2D>().bounds.size);
        }
        else
        {
            // With no renderer or collider, falls back to the world-space offset from local
            // (0,0,0) to local (1,1,1), which reflects scale and rotation; components can come out
            // negative for mirrored or rotated objects.
            var min = go.transform.TransformPoint(0,0,0);
            var max = go.transform.TransformPoint(1,1,1);
            return (max - min);
        }
    }

    public static Vector3 Size(this Component component)
    {
        // Searches the component's own GameObject in the same order as the GameObject overload.
        if (component.HasComponent<SpriteRenderer>())
        {
            return (component.GetComponent<SpriteRenderer>().bounds.size);
        }
        else if (component.HasComponent<MeshRenderer>())
        {
            return (component.GetComponent<MeshRenderer>().bounds.size);
        }
        else if (component.HasComponent<Collider>())
        {
            return (component.GetComponent<Collider>().bounds.size);
        }
        else if (component.HasComponent<Collider2D>())
        {
            return (component.GetComponent<Collider2D>().bounds.size);
        }
        else
        {
            var min = component.transform.TransformPoint(0,0,0);
            var max = component.transform.TransformPoint(1,1,1);
            return (max - min);
        }
    }

    // GameObject
    public static void SetLayer(this GameObject go, string layer)
    {
        // NameToLayer returns -1 for a layer name that is not defined, which is outside the 0 to
        // 31 layer range.
        go.layer = LayerMask.NameToLayer(layer);
    }

    // Component
    public static void EnableComponents<T>(this GameObject go) where T : Component
    {
        // Enables behaviours of a gameobject given it's component type
        Component[] comps = go.GetComponents(typeof(T));
        // Every component found for T must be a Behaviour: the as-cast gives null for others such
        // as Transform or Rigidbody, and setting enabled on null throws NullReferenceException;
        // the array is never read afterwards.
        Behaviour[] behaviours = new Behaviour[comps.Length];
        for (int i = 0; i < comps.Length; i++)
        {
            behaviours[i] = comps[i] as Behaviour;
            behaviours[i].enabled = true;
        }
    }

    public static void EnableComponents<T>(this Component comp) where T : Component
    {
        // Enables behaviours of a gameobject's component given it's component type
        Component[] comps = comp.GetComponents(typeof(T));
        Behaviour[] behaviours = new Behaviour[comps.Length];
        for (int i = 0; i < comps.Length; i++)
        {
            behaviours[i] = comps[i] as Behaviour;
            behaviours[i].enabled = true;
        }
    }

    public static void DisableComponents<T>(this GameObject go) where T : Component
    {
        // Disables behaviours of a gameobject given it's component type
        Component[] comps = go.GetComponents(typeof(T));
        // Same as EnableComponents but clears enabled, with the same Behaviour precondition.
        Behaviour[] behaviours = new Behaviour[comps.Length];
        for (int i = 0; i < comps.Length; i++)
        {
            behaviours[i] = comps[i] as Behaviour;
            behaviours[i].enabled = false;
        }
    }

    public static void DisableComponents<T>(this Component comp) where T : Component
    {
        // Disables behaviours of a gameobject's component given it's component type
        Component[] comps = comp.GetComponents(typeof(T));
        Behaviour[] behaviours = new Behaviour[comps.Length];
        for (int i = 0; i < comps.Length; i++)
        {
            behaviours[i] = comps[i] as Behaviour;
            behaviours[i].enabled = false;
        }
    }

    public static bool HasComponent<T>(this GameObject gameObject) where T : Component
    {
        return gameObject.GetComponent<T>() != null;
    }

    public static bool HasComponent<T>(this Component component) where T : Component
    {
        return (component.GetComponent<T>() != null);
    }

    // Image
    public static IEnumerator fillRateCoroutine(
        this Image image, float initialFill, float finalFill, float time
    )
    {
        // As an iterator, this body does not run when the method is called; the time check and its
        // exception happen on the first MoveNext, which StartCoroutine performs immediately.
        if (time < Mathf.Epsilon)
        {
            throw new System.ArgumentException("Invalid time value: " + time);
        }

        // Clamping the values caps the value within [0, 1]
        initialFill = Mathf.Clamp(initialFill, 0, 1);
        finalFill = Mathf.Clamp(finalFill, 0, 1);

        float timeDifference = 0;
        float fillDifference = finalFill - initialFill;

        // Scaling the duration by timeScale while adding scaled deltaTime makes the fill last
        // about time real seconds if timeScale stays fixed: time 2 at timeScale 0.5 becomes 1,
        // reached after 2 real seconds. A timeScale of 0 turns the duration into 0 after
        // validation, so the loop never runs and the fill stays as it was.
        time *= Time.timeScale;

        while (timeDifference < time)
        {
            timeDifference += Time.deltaTime;
            // Linear interpolation from initialFill; timeDifference can pass time on the last
            // frame, so the final value can go past finalFill by up to one frame's share.
            image.fillAmount = initialFill + (fillDifference * timeDifference) / time;
            yield return new WaitForEndOfFrame();
        }
    }
}

/// <summary>
/// Shows a smoothed frame time and frame rate in the top-left corner on every GUI pass.
/// </summary>
public class FPSIndicator : MonoBehaviour
{
    float deltaTime = 0.0f;

    void Update()
    {
        // Exponential moving average with weight 0.1 over unscaled frame time, so timeScale
        // changes do not affect it; starting from 0, steady 20 ms frames give 2 ms after one
        // update and approach 20 ms over a few dozen frames.
        deltaTime += (Time.unscaledDeltaTime - deltaTime) * 0.1f;
    }

    void OnGUI()
    {
        int w = Screen.width, h = Screen.height;
        GUIStyle style = new GUIStyle();

        // Label height and font size are 2 percent of screen height using integer division: a
        // height of 1080 gives 21 pixels.
        Rect rect = new Rect(0, 0, w, h * 2 / 100);
        style.alignment = TextAnchor.UpperLeft;
        style.fontSize = h * 2 / 100;
        style.normal.textColor = new Color (1f, 1f, 1f, 1f);
        float msec = deltaTime * 1000.0f;
        // While deltaTime is still 0, before the first Update, this division gives infinity.
        float fps = 1.0f / deltaTime;
        string text = string.Format("{0:0.0} ms ({1:0.} fps)", msec, fps);
        GUI.Label(rect, text, style);
    }
}
