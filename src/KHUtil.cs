using UnityEngine;
using Holoville.HOTween;

/// <summary>
/// Alpha fades of a tk2dSprite, tk2dTextMesh or TextMesh. Global, so scripts without
/// "using PriveLio" reach the GameObject fades too.
/// </summary>
public static class KHUtil
{
    /// <summary>
    /// A fade in starts from alpha 0. With toggleActive the object is activated before a fade in
    /// and deactivated after a fade out.
    /// </summary>
    public static Tweener Fade(this tk2dSprite sprite, bool fadeIn, float time, bool toggleActive = false)
    {
        return Tween(sprite, fadeIn, 1f, time, toggleActive, null);
    }

    public static Tweener Fade(this tk2dTextMesh textMesh, bool fadeIn, float time, bool toggleActive = false)
    {
        return Tween(textMesh, fadeIn, 1f, time, toggleActive, null);
    }

    /// <summary>
    /// Shows the object and fades it in from alpha 0 to alpha.
    /// </summary>
    public static Tweener FadeIn(this GameObject go, float time, float alpha = 1f, TweenDelegate.TweenCallback callback = null)
    {
        return Tween(Tinted(go), true, alpha, time, true, callback);
    }

    public static Tweener FadeOut(this GameObject go, float time = 0.3f, bool deactivate = true)
    {
        return Tween(Tinted(go), false, 1f, time, deactivate, null);
    }

    static Tweener Tween(Component c, bool fadeIn, float alpha, float time, bool toggleActive, TweenDelegate.TweenCallback done)
    {
        GameObject go = c.gameObject;
        var parms = new TweenParms().Prop("color", Alpha(c, fadeIn ? alpha : 0f));
        if (fadeIn)
        {
            if (toggleActive)
                go.SetActive(true);
            Alpha(c, 0f, true);
        }
        else if (toggleActive)
        {
            done += () => go.SetActive(false);
        }
        if (done != null)
            parms.OnComplete(done);
        return HOTween.To(c, time, parms);
    }

    // The component that carries the object's colour.
    internal static Component Tinted(GameObject go)
    {
        return (Component)go.GetComponent<tk2dSprite>() ?? (Component)go.GetComponent<tk2dTextMesh>() ?? go.GetComponent<TextMesh>();
    }

    // c's colour with alpha a; given to c when set is true.
    internal static Color Alpha(Component c, float a, bool set = false)
    {
        var s = c as tk2dSprite;
        var t = c as tk2dTextMesh;
        var m = c as TextMesh;
        Color col = s ? s.color : t ? t.color : m.color;
        col.a = a;
        if (set)
        {
            if (s) s.color = col;
            else if (t) t.color = col;
            else m.color = col;
        }
        return col;
    }
}
