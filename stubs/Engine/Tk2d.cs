// Stand-in for 2D Toolkit (tk2d): the sprite, text, camera and UI components the view uses,
// holding the values they are given; nothing is drawn. tk2dTextMeshLocalized is the studio's own
// and lives in src.
using System;
using UnityEngine;

public class tk2dSpriteDefinition
{
    public string name;
}

public class tk2dSpriteCollectionData : MonoBehaviour
{
}

public static class tk2dSystem
{
    /// <summary>
    /// No sprite collection is shipped here: always the default.
    /// </summary>
    public static T LoadResourceByName<T>(string name)
    {
        return default(T);
    }
}

public class tk2dBaseSprite : MonoBehaviour
{
    private tk2dSpriteCollectionData m_collection;
    private tk2dSpriteDefinition m_sprite = new tk2dSpriteDefinition();

    public tk2dSpriteDefinition CurrentSprite
    {
        get { return m_sprite; }
    }

    public void SetSprite(string name)
    {
        m_sprite = new tk2dSpriteDefinition { name = name };
    }

    public void SetSprite(tk2dSpriteCollectionData collection, string name)
    {
        m_collection = collection;
        SetSprite(name);
    }
}

public class tk2dSprite : tk2dBaseSprite
{
}

public class tk2dClippedSprite : tk2dBaseSprite
{
    public Rect ClipRect { get; set; }

    public Vector2 clipTopRight { get; set; }
}

public class tk2dTiledSprite : tk2dBaseSprite
{
    public Vector2 dimensions { get; set; }
}

public class tk2dTextMesh : MonoBehaviour
{
    public string text { get; set; }

    public Color color { get; set; }

    public int maxChars { get; set; }

    public void Commit()
    {
    }
}

public class tk2dCameraSettings
{
    public float orthographicPixelsPerMeter = 100f;
}

public class tk2dCamera : MonoBehaviour
{
    private tk2dCameraSettings m_cameraSettings = new tk2dCameraSettings();

    public Vector2 NativeResolution
    {
        // Always 640 by 960 in this stub, where tk2d takes the native resolution from the camera's
        // settings.
        get { return new Vector2(640f, 960f); }
    }

    public tk2dCameraSettings CameraSettings
    {
        get { return m_cameraSettings; }
    }
}

public class tk2dUIItem : MonoBehaviour
{
    public string SendMessageOnClickMethodName;

    /// <summary>
    /// Nothing in this stub raises OnClick, where tk2d raises it when the item is clicked.
    /// </summary>
    public event Action OnClick;
}

public class tk2dUIScrollableArea : MonoBehaviour
{
    public float ContentLength { get; set; }

    public float Value { get; set; }
}

public class tk2dUITextInput : MonoBehaviour
{
    public tk2dTextMesh inputLabel;

    public tk2dTextMesh emptyDisplayLabel;

    public string Text { get; set; } = string.Empty;

    public string emptyDisplayText { get; set; }

    public event Action InputDeselectedEvent;
}

public class tk2dUIToggleButton : MonoBehaviour
{
    public bool IsOn { get; set; }
}
