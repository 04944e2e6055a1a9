/*
 * Pairs a particle system with either a Leap pointable (plus a UI ring sprite) or a recognized
 * gesture, and drives how it looks. createWithRing stores the emitter's colour and emission rate.
 * Assigning the pointable runs applyPointableAttributes, which places, scales and tints the effect
 * by touch zone and distance. Holding a touch drains the ring through timeoutRing; when the ring
 * is empty, touch raycasts the UI and sends OnClick. createGestureEffect tweens swipe effects from
 * start to end, and update counts down lifetime before scheduling destruction. The highlighted
 * property switches between the stored original colour and emission and the highlight ones.
 */
using System;
using Leap;
using UnityEngine;
using Boo.Lang;

public class WeltadexTouchlessEffect : ScriptableObject
{
		public ParticleSystem effect;
		public UISprite effectRing;
		public int id;
		public Pointable _pointable;
		
		public Color noTouchZoneColor = new Color(1, 1, 1);
		public Color hoverColor = new Color(0.95f, 0.78f, 0.94f);
		public Color touchColor = new Color(0.51f, 0.08f, 0.57f);
		
		public float ringTimeout = 1.0f;
		public float ringTimeoutIn;
		public bool touching;
		public FloatMinMax scaleRange = new FloatMinMax(5.0f, 30.0f);
		
		public float lifetime = 0.2f;
		
		public WeltadexTouchlessGesture gesture;
		
		public Color highlightColor;
		public Color originColor;
	
		public float highlightEmissionRate;
		public float originEmissionRate;
		
		
		public static WeltadexTouchlessEffect createWithRing(ParticleSystem _effect, UISprite _effectRing, Pointable __pointable, Color _highlightColor, float _highlightEmissionRate)
		{
	    	// ScriptableObject instances come from CreateInstance rather than new.
	    	var newEffect = ((WeltadexTouchlessEffect)ScriptableObject.CreateInstance(typeof(WeltadexTouchlessEffect)));
	    	
	    	newEffect.effect = _effect;
	    	newEffect.effectRing = _effectRing;
	    	newEffect.id = __pointable.Id;
	    	// The pointable setter immediately runs applyPointableAttributes, which uses
	    	// effectRing, so the ring has to be assigned first.
	    	newEffect.pointable = __pointable;
	    	
	    	newEffect.highlightColor = _highlightColor;
	    	// This is read after the setter above has already retinted the emitter, so originColor
	    	// holds the colour applyPointableAttributes chose, not the prefab's.
	    	newEffect.originColor = newEffect.effect.startColor;
	    	
	    	newEffect.highlightEmissionRate = _highlightEmissionRate;
	    	newEffect.originEmissionRate = newEffect.effect.emissionRate;
	    	
	    	newEffect.resetRing();
	    
	    	return newEffect;
	    }
	    
	    public static WeltadexTouchlessEffect createGestureEffect(ParticleSystem _effect, WeltadexTouchlessGesture _gesture)
    	{
	    	var newEffect = ((WeltadexTouchlessEffect)ScriptableObject.CreateInstance(typeof(WeltadexTouchlessEffect)));
	    	
	    	newEffect.effect = _effect;
	    	newEffect.id = _gesture.id;
	    	
	    	newEffect.gesture = _gesture;
	    	
	    	newEffect.originColor = newEffect.effect.startColor;
	    	
	    	newEffect.originEmissionRate = newEffect.effect.emissionRate;
	    	
	    	// Only swipes get motion: the emitter travels from the gesture's start to its end
	    	// board position over lifetime seconds and stops emitting when the tween finishes.
	    	// Circle and other types keep the emitter where it is.
	    	if(newEffect.gesture.type == Gesture.GestureType.TYPESWIPE)
	    	{
		    	var effTween = TweenPosition.Begin(newEffect.effect.gameObject, newEffect.lifetime, newEffect.gesture.endPosition);
		    	effTween.from = newEffect.gesture.startPosition;
		    	effTween.onFinished = delegate(UITweener eff){
	    	   		newEffect.effect.emissionRate = 0;
	    		};
	    		
	    	}
	    	else if(newEffect.gesture.type == Gesture.GestureType.TYPECIRCLE)
	    	{
		    	
		    	
	    	}
	    
	    	return newEffect;
    	}
    	
    	public virtual void update()
		{
    		lifetime -= Time.deltaTime;
    		
    		// Once lifetime runs out, emission stops and destruction is delayed by startLifetime,
    		// so particles already emitted can finish.
    		if(!(lifetime > 0))
    		{ 
    			effect.emissionRate = 0;
    			destroy(effect.startLifetime);
    		}
		}
	
		public virtual void applyPointableAttributes()
		{
			var updatePosition = true;
			
			// Outside any touch zone, the effect eases toward the largest scale by 10% of the
			// remaining gap per call, is white, and the ring is reset.
			if(pointable.TouchZone == Pointable.Zone.ZONENONE)
			{
				transform.localScale = Vector3.Lerp(transform.localScale, Vector3.one * scaleRange.max, 0.1f);
				effect.startColor = noTouchZoneColor;
				
				resetRing();
			}
			else
			{
				// TouchDistance above 0 is hovering and restarts the ring. Zero or below is
				// touching, which drains the ring and freezes the position so the click lands
				// where the touch began.
				if(pointable.TouchDistance > 0) {
					effect.startColor = hoverColor;
					
					resetRing();
				}
				else if(pointable.TouchDistance <= 0) {
					effect.startColor = touchColor;
					
					timeoutRing();
					
					updatePosition = false;
				}
			
				// Distance 1 maps to scaleRange.max and 0 to scaleRange.min. With the defaults 30
				// and 5, a distance of 0.5 gives (0.5-1)*(5-30)/(0-1)+30 = 17.5.
				var targetScale = Vector3.one * WeltadexUtils.map(pointable.TouchDistance, 1, 0, scaleRange.max, scaleRange.min);
				transform.localScale = Vector3.Lerp(transform.localScale, targetScale, 0.1f);
			}
			
			if(updatePosition)
			{
		
				// Normalized coordinates are scaled to the board and shifted so the board's centre
				// is 0. Example: x 0.5, width 800, overScaleFactor 1.2 gives 0.5*800*1.2-400 = 80.
				var normalizedPosition = WeltadexTouchlessActionBoard.interactionBox.NormalizePoint(pointable.StabilizedTipPosition);
	        	
	        	var targetPos = new Vector3(normalizedPosition.x * WeltadexTouchlessActionBoard.boardWidth * WeltadexTouchlessActionBoard.overScaleFactor - WeltadexTouchlessActionBoard.boardWidth/2,
	                                                  normalizedPosition.y * WeltadexTouchlessActionBoard.boardHeight * WeltadexTouchlessActionBoard.overScaleFactor - WeltadexTouchlessActionBoard.boardHeight/2,
	                                                  0);	                                  
	                                                  
	        	transform.localPosition = targetPos;
				effectRing.transform.localPosition = targetPos;
			}
		}
		
		/// <summary>
		/// The ring fills over ringTimeout seconds of WeltadexGameMenu.deltaTime. Example: with
		/// ringTimeout 1 and 0.25 left, fillAmount is 0.75. When it empties, touch fires.
		/// </summary>
		public virtual void timeoutRing()
		{
			if(ringTimeoutIn > 0)
			{
	    		ringTimeoutIn -= WeltadexGameMenu.deltaTime;
	    		
	    		effectRing.fillAmount = WeltadexUtils.map(ringTimeoutIn, ringTimeout, 0, 0, 1);
			
			}
	    	else if(ringTimeoutIn <= 0)
	    	{	
	    		effectRing.fillAmount = 1;
	    		effectRing.color = touchColor;
	    		
	    		// While the touch is held after the ring empties, this runs every frame, but the
	    		// touching flag lets OnClick go out only once until resetRing clears it.
	    		touch();
	    	
	    	}
	    }
	    
		public virtual void resetRing()
		{
			// With the full timeout restored, map returns its first target value, so the fill
			// shows 0 (an empty ring).
			ringTimeoutIn = ringTimeout;
    				
    		effectRing.color = hoverColor;
    		effectRing.fillAmount = WeltadexUtils.map(ringTimeoutIn, ringTimeout, 0, 0, 1);
    		
    		// Clearing the flag re-arms touch for the next ring countdown.
    		touching = false;
		}
	    
	    
	    public virtual void touch()
	    {
	    	if(!touching)
	    	{
	    		touching = true;
	    		
	    		RaycastHit hit;
				// The effect's world position is projected to screen space and raycast through
				// NGUI's camera, so the click reaches whichever widget lies under the effect.
				bool castHit = UICamera.Raycast(WeltadexTouchlessActionBoard.cam.WorldToScreenPoint(transform.position), out hit);
				
				if (castHit) {
					 WeltadexGameMenu.debugLog("Touchless OnClick sent to " + hit.collider.gameObject.name);
					 // DontRequireReceiver keeps objects without an OnClick handler from raising
					 // an error.
					 hit.collider.gameObject.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
  				}
	    	}
	    }
		
		public virtual void destroy (float delay)
		{	
			// Unity object checks skip a missing ring, as with gesture effects, and objects
			// already destroyed.
			if(effect) UnityEngine.Object.Destroy(effect.gameObject, delay);
			if(effectRing) UnityEngine.Object.Destroy(effectRing.gameObject, delay);
		}
	
	public virtual Pointable pointable {
		get {
			return _pointable;
		}
		set {
			_pointable = value;
			// Setting the pointable applies position, scale, colour and ring state at once, not
			// just on the next frame.
			applyPointableAttributes();
		}
	}
	
	private bool _highlighted;
	
	public virtual bool highlighted {
		get {
			return _highlighted;
		}
		// Turning highlight off restores the colour and emission rate stored at creation.
		set {
			_highlighted = value;
			if(_highlighted)
			{
				effect.startColor = highlightColor;
				effect.emissionRate = highlightEmissionRate;
			}
			else
			{
				effect.startColor = originColor;
				
				effect.emissionRate = originEmissionRate;
			}
			
		}
	}
	
	/// <summary>
	/// ScriptableObject has no transform of its own, so the emitter's transform stands in for it.
	/// </summary>
	public virtual Transform transform {
	    get {
	    	return effect.transform;
	    }
	}
}
