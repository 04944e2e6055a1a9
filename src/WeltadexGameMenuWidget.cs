////////////////
// STATE CODE //
////////////////////////////////////////////////////////////////////////////////////////////////////

using System;
using UnityEngine;
using RAIN.Core;
using RAIN.Action;

[Serializable]
public class WeltadexGameMenuWidget : UIButtonKeys
{
    /// <summary>
    /// Cached alpha; Awake pushes it to the widget, and the alpha setter keeps it current.
    /// </summary>
    public float _alpha;
	public string requestUrl;
	/// <summary>
	/// Name of a WeltadexGameMenu method that OnClick calls through SendMessage, passing
	/// optionalParameters, e.g. setInputMode with {"Leap", "leapCheckBoxCheck"}.
	/// </summary>
	public string weltadexGameMenuFunction;
	public string[] optionalParameters;
	public bool buttonEnabled;
	public Platforms buttonPlatformDisabled;
	
	//// WELTADEX.STATE_CODE_START ////

	public WeltadexGameMenuWidget()
	{
		_alpha = 1.0f;
		
		buttonEnabled = true;

		buttonPlatformDisabled = Platforms.None;
    }
	
	public virtual void Awake()
	{
		alpha = _alpha;
		
		// A buttonPlatformDisabled of All overrides buttonEnabled and disables the button.
		if(((UIButton)this.GetComponent(typeof(UIButton))))
		{
			((UIButton)this.GetComponent(typeof(UIButton))).isEnabled = buttonEnabled;
			
			if(buttonPlatformDisabled == Platforms.All)
                ((UIButton)this.GetComponent(typeof(UIButton))).isEnabled = false;
		}
	}
		
	public virtual void Start()
	{
	
	}

	public virtual void Update()
	{
	
	}
	
	public override void OnClick()
	{
		base.OnClick();
		
		if(!String.IsNullOrEmpty(requestUrl))
			Application.OpenURL(requestUrl);
		
		// With SendMessage's default options, Unity logs an error if the menu has no method of
		// that name.
		if(!String.IsNullOrEmpty(weltadexGameMenuFunction))
			WeltadexGameMenu.menu.SendMessage(weltadexGameMenuFunction, optionalParameters);
	}
	
	public virtual float alpha
	{
		// Reads this object's UIWidget if there is one, else the widget on the button's
		// tweenTarget, else the cached _alpha.
		get
		{			
            float alpha = _alpha;
			
			if((UIWidget)this.GetComponent(typeof(UIWidget)))
				alpha = ((UIWidget)this.GetComponent(typeof(UIWidget))).alpha;
			else if(((UIButton)this.GetComponent(typeof(UIButton))) && ((UIButton)this.GetComponent(typeof(UIButton))).tweenTarget && ((UIWidget)((UIButton)this.GetComponent(typeof(UIButton))).tweenTarget.GetComponent(typeof(UIWidget))))
				alpha = ((UIWidget)((UIButton)this.GetComponent(typeof(UIButton))).tweenTarget.GetComponent(typeof(UIWidget))).alpha;
			
			return alpha;
		}
		set
		{			
			if((UIWidget)this.GetComponent(typeof(UIWidget)))
				((UIWidget)this.GetComponent(typeof(UIWidget))).alpha = value;
			else if(((UIButton)this.GetComponent(typeof(UIButton))) && ((UIButton)this.GetComponent(typeof(UIButton))).tweenTarget && ((UIWidget)((UIButton)this.GetComponent(typeof(UIButton))).tweenTarget.GetComponent(typeof(UIWidget))))
			{
				UIWidget widget = ((UIWidget)((UIButton)this.GetComponent(typeof(UIButton))).tweenTarget.GetComponent(typeof(UIWidget)));

				widget.alpha = value;
				
				// The colour tween's from and to alpha are set too, so hover and press tweens do
				// not bring back the old alpha.
				TweenColor tween = ((TweenColor)widget.GetComponent(typeof(TweenColor)));
				
				if(tween)
				{
					tween.from.a = value;
					
					tween.to.a = value;
				}
			}
				
            // Updated even when no widget was found, so the getter then returns this value.
            _alpha = value;
        }
    }
	
	/// <summary>
	/// Keeps buttonEnabled in step with the button's own state.
	/// </summary>
	public virtual void setEnabled(bool _enabled)
	{
		((UIButton)this.GetComponent(typeof(UIButton))).isEnabled = _enabled;
		
		buttonEnabled = _enabled;
	}
		
	//// WELTADEX.STATE_CODE_END ////
}
