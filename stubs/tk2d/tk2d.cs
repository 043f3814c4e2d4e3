// Stand-in for 2D Toolkit (sprites, text meshes, UI items, buttons, camera), with no drawing.
using System.Collections.Generic;
using UnityEngine;

public class tk2dSprite : MonoBehaviour
{
    // One id per sprite name, kept for the life of the program.
    static readonly List<string> names = new List<string>();

    public Color color { get; set; } = Color.white;
    public int spriteId { get; set; } = -1;

    public string spriteName
    {
        get { return spriteId >= 0 && spriteId < names.Count ? names[spriteId] : null; }
        set { spriteId = GetSpriteIdByName(value); }
    }

    public void SetSprite(string name) { spriteName = name; }

    public int GetSpriteIdByName(string name)
    {
        lock (names)
        {
            int i = names.IndexOf(name);
            if (i < 0) { i = names.Count; names.Add(name); }
            return i;
        }
    }
}

public class tk2dTextMesh : MonoBehaviour
{
    public Color color { get; set; } = Color.white;
    public string text { get; set; }

    public void Commit() { }
}

public class tk2dButton : MonoBehaviour { }

public class tk2dCamera : MonoBehaviour
{
    // Screen width in pixels; the height follows the aspect.
    const float ScreenWidth = 1080;

    public tk2dCamera InheritConfig;
    public Vector2 NativeResolution = new Vector2(640, 960);

    public Vector2 TargetResolution { get { return new Vector2(ScreenWidth, ScreenWidth / Engine.Aspect); } }

    // The screen in native units: the native width is kept, the height follows the aspect, centred on the native area.
    public Rect ScreenExtents
    {
        get
        {
            var n = InheritConfig != null ? InheritConfig.NativeResolution : NativeResolution;
            float h = n.x / Engine.Aspect;
            return new Rect(0, (n.y - h) / 2, n.x, h);
        }
    }
}

public class tk2dUIManager
{
    public static readonly tk2dUIManager Instance = new tk2dUIManager();
    public bool InputEnabled = true;
}

public class tk2dUIItem : MonoBehaviour
{
    public GameObject sendMessageTarget;
    public string SendMessageOnClickMethodName = "";

    // A tap on the item: sends the named message, with the item, to the target, unless input or the item is off.
    public bool SimulateClick()
    {
        var c = collider;
        if (!tk2dUIManager.Instance.InputEnabled || !enabled || !gameObject.activeInHierarchy || c != null && !c.enabled) return false;
        if (sendMessageTarget != null && !string.IsNullOrEmpty(SendMessageOnClickMethodName))
            sendMessageTarget.SendMessage(SendMessageOnClickMethodName, this, SendMessageOptions.RequireReceiver);
        return true;
    }
}
