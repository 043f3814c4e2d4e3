using UnityEngine;
using Holoville.HOTween;

/// <summary>
/// A full-screen black sprite kept across levels; its alpha is tweened to cover the screen.
/// </summary>
public static class GUISceneFader
{
    static tk2dSprite overlay;

    public static void FadeOut(float time, float alpha)
    {
        Tween(ref overlay, "GUISceneFader", null, time, alpha);
    }

    public static void FadeIn(float time)
    {
        Tween(ref overlay, "GUISceneFader", null, time, 0f);
    }

    internal static void Tween(ref tk2dSprite sprite, string name, string spriteName, float time, float alpha)
    {
        if (!sprite)
        {
            var go = new GameObject(name);
            Object.DontDestroyOnLoad(go);
            sprite = go.AddComponent<tk2dSprite>();
            sprite.color = new Color(0f, 0f, 0f, 0f);
        }
        if (spriteName != null)
            sprite.SetSprite(spriteName);
        HOTween.To(sprite, time, "color", new Color(0f, 0f, 0f, alpha));
    }
}

/// <summary>
/// Like the fader, with a named spotlight sprite: Show closes it over the screen, Hide opens it.
/// </summary>
public static class GUISceneSpotlight
{
    static tk2dSprite overlay;

    public static void Show(float time, string name)
    {
        GUISceneFader.Tween(ref overlay, "GUISceneSpotlight", name, time, 1f);
    }

    public static void Hide(float time, string name)
    {
        GUISceneFader.Tween(ref overlay, "GUISceneSpotlight", name, time, 0f);
    }
}
