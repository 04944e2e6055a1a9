// Stand-in for NGUI: the drawable widgets (UIWidget, UISprite, UILabel, UITexture) and UIPanel,
// keeping the state the scripts read and write (color and alpha, fill, text, texture). Nothing is drawn.
using UnityEngine;

/// <summary>Base of the drawn widgets; alpha is color.a.</summary>
public abstract class UIWidget : MonoBehaviour
{
    Color mColor = Color.white;

    public Color color
    {
        get { return mColor; }
        set { mColor = value; }
    }

    public float alpha
    {
        get { return mColor.a; }
        set { Color c = mColor; c.a = value; mColor = c; }
    }
}

public class UISprite : UIWidget
{
    float mFillAmount = 1f;

    public string spriteName;
    /// <summary>Fills from the other side when set.</summary>
    public bool invert;

    /// <summary>Share of the sprite drawn, kept within 0..1.</summary>
    public float fillAmount
    {
        get { return mFillAmount; }
        set { mFillAmount = Mathf.Clamp01(value); }
    }
}

public class UILabel : UIWidget
{
    string mText = "";

    /// <summary>Never null: null is stored as the empty string.</summary>
    public string text
    {
        get { return mText; }
        set { mText = value ?? ""; }
    }
}

public class UITexture : UIWidget
{
    public Texture mainTexture;
}

/// <summary>A panel's alpha (0..1) applies to all widgets under it.</summary>
public class UIPanel : MonoBehaviour
{
    float mAlpha = 1f;

    public float alpha
    {
        get { return mAlpha; }
        set { mAlpha = Mathf.Clamp01(value); }
    }
}
