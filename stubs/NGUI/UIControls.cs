// Stand-in for NGUI: the controls the menu and HUD use (UIButton, UIButtonKeys, UIButtonTween,
// UISlider, UICheckbox, UIInput) and UIFollowTarget. Sliders, checkboxes and inputs report to an
// eventReceiver by SendMessage(functionName), as the menu prefab wires them in NGUI.
using UnityEngine;

/// <summary>
/// A clickable button. It is enabled while its collider is (NGUI events and UICamera.Raycast only
/// reach enabled colliders), so a button needs a collider to be enabled.
/// </summary>
public class UIButton : MonoBehaviour
{
    /// <summary>The object whose widget shows the button's state; defaults to the button's own.</summary>
    public GameObject tweenTarget;

    public virtual void Awake()
    {
        if (tweenTarget == null)
            tweenTarget = gameObject;
    }

    public bool isEnabled
    {
        get
        {
            Collider col = GetComponent<Collider>();
            return col != null && col.enabled;
        }
        set
        {
            Collider col = GetComponent<Collider>();
            if (col != null)
                col.enabled = value;
        }
    }
}

/// <summary>
/// Keyboard navigation between controls. Key navigation is not stood in; OnClick is the hook that
/// WeltadexGameMenuWidget extends.
/// </summary>
public class UIButtonKeys : MonoBehaviour
{
    public virtual void OnClick()
    {
    }
}

/// <summary>
/// Plays the tweens on tweenTarget forward when its button is clicked (NGUI's trigger OnClick, the
/// only one stood in), as a menu button that slides a panel into view.
/// </summary>
public class UIButtonTween : MonoBehaviour
{
    public GameObject tweenTarget;

    public virtual void OnClick()
    {
        if (enabled && tweenTarget != null)
            foreach (UITweener tween in tweenTarget.GetComponents<UITweener>())
                tween.Play(true);
    }
}

/// <summary>
/// A slider with a value in 0..1. Set before its Start, the value is only stored; Start reports
/// the value once, and later every change is reported, by
/// eventReceiver.SendMessage(functionName, value) when both are set.
/// </summary>
public class UISlider : MonoBehaviour
{
    /// <summary>The slider reporting, during its report.</summary>
    public static UISlider current;

    public GameObject eventReceiver;
    public string functionName = "OnSliderChange";

    float mValue = 1f;
    bool mStarted;

    public float sliderValue
    {
        get { return mValue; }
        set
        {
            float v = Mathf.Clamp01(value);
            bool changed = v != mValue;
            mValue = v;
            if (changed && mStarted)
                Report();
        }
    }

    public virtual void Start()
    {
        mStarted = true;
        Report();
    }

    void Report()
    {
        if (eventReceiver == null || string.IsNullOrEmpty(functionName))
            return;
        current = this;
        eventReceiver.SendMessage(functionName, mValue, SendMessageOptions.DontRequireReceiver);
        current = null;
    }
}

/// <summary>
/// A checkbox. Set before its Start, the state is only stored; Start reports the state once,
/// and later every change is reported, by eventReceiver.SendMessage(functionName, isChecked)
/// when both are set. The checkSprite, if any, is shown (alpha 1) while checked.
/// </summary>
public class UICheckbox : MonoBehaviour
{
    /// <summary>The checkbox reporting, during its report.</summary>
    public static UICheckbox current;

    public UISprite checkSprite;
    public GameObject eventReceiver;
    public string functionName = "OnActivate";

    bool mChecked = true;
    bool mStarted;

    public bool isChecked
    {
        get { return mChecked; }
        set
        {
            bool changed = value != mChecked;
            mChecked = value;
            if (checkSprite != null)
                checkSprite.alpha = value ? 1f : 0f;
            if (changed && mStarted)
                Report();
        }
    }

    /// <summary>A click toggles the checkbox, as a tap on it does in NGUI.</summary>
    public virtual void OnClick()
    {
        isChecked = !isChecked;
    }

    public virtual void Start()
    {
        mStarted = true;
        Report();
    }

    void Report()
    {
        if (eventReceiver == null || string.IsNullOrEmpty(functionName))
            return;
        current = this;
        eventReceiver.SendMessage(functionName, mChecked, SendMessageOptions.DontRequireReceiver);
        current = null;
    }
}

/// <summary>
/// A text field shown by its label. Submit() (the Enter key; the host calls it) sets current to
/// this field and sends eventReceiver functionName without argument; the receiver reads
/// UIInput.current.label.text.
/// </summary>
public class UIInput : MonoBehaviour
{
    /// <summary>The field being submitted, during its submission.</summary>
    public static UIInput current;

    public UILabel label;
    public GameObject eventReceiver;
    public string functionName = "OnSubmit";

    public string text
    {
        get { return label != null ? label.text : ""; }
        set { if (label != null) label.text = value; }
    }

    public void Submit()
    {
        current = this;
        if (eventReceiver != null && !string.IsNullOrEmpty(functionName))
            eventReceiver.SendMessage(functionName, SendMessageOptions.DontRequireReceiver);
        current = null;
    }
}

/// <summary>
/// Keeps a UI object over a world target (the enemies' health bars): every LateUpdate the target's
/// viewport point under gameCamera is placed by uiCamera (ViewportToWorldPoint) and flattened onto
/// the object's parent plane (local z = 0). Without a uiCamera, UI units are taken as screen pixels
/// with the origin at the screen centre (a pixel-perfect UIRoot, as WeltadexTouchActionBoard assumes).
/// </summary>
public class UIFollowTarget : MonoBehaviour
{
    public Transform target;
    public Camera gameCamera;
    public Camera uiCamera;

    public virtual void LateUpdate()
    {
        if (target == null || gameCamera == null)
            return;
        Vector3 pos = gameCamera.WorldToViewportPoint(target.position);
        if (uiCamera != null)
        {
            transform.position = uiCamera.ViewportToWorldPoint(pos);
            pos = transform.localPosition;
            transform.localPosition = new Vector3(pos.x, pos.y, 0f);
        }
        else
            transform.localPosition = new Vector3((pos.x - 0.5f) * Screen.width, (pos.y - 0.5f) * Screen.height, 0f);
    }
}
