using UnityEngine;

/// <summary>
/// Class for getting all the actions for players from touch events.
/// Touch effects are created.
/// Touch gestures are detected.
/// </summary>
[System.Serializable]
public class WeltadexTouchActionBoard : MonoBehaviour
{
	/// <summary>
	/// Awake sets this, so every instance overwrites it and the last one to wake wins.
	/// </summary>
	[System.NonSerialized]
	public static WeltadexTouchActionBoard board;

	/// <summary>
	/// All the nessecary data for touch effect for Weltadex and Ezzil here.
	/// </summary>
	public TouchEffectProperties	
		touchEffectWeltadex,
		touchEffectEzzil;
		
	/// <summary>
	/// The dynamic panel.
	/// Gestures get their WeltadexTouchEffect elements from there. 
	/// </summary>
	public Transform dynamicPanel;
	
	/// <summary>
	/// The debug gesture double vertical line.
	/// Debug the double vertical line gesture by swapping its value to true.
	/// </summary>
	public bool debugGestureDoubleVerticalLine = false;

	/// <summary>
	/// The gesture properties.
	/// Uses a static variable so the properties can be accessed from anywhere.
	/// </summary>
	[System.NonSerialized]
	public static TouchGestureProperties gestureProperties;
	/// <summary>
	/// The editor edits this field, and Awake copies it into the static one; before Awake runs, the
	/// static is null and OnDrag throws when it reads it.
	/// </summary>
	public TouchGestureProperties _gestureProperties;
	 
	/// <summary>
	/// The touch effects.
	/// Each touch has a unique WeltadexTouchEffect element that's stored in touchEffects.
	/// </summary>
	[System.NonSerialized]
	static UnityScript.Lang.Array touchEffects = new UnityScript.Lang.Array();

	/// <summary>
	/// if the board is currently being pressed.
	/// </summary>
	private bool pressed = false;
	
	/// <summary>
	/// These flags stay set until ResetGesture clears them, so a consumer has to reset each gesture
	/// after it reacts to it.
	/// </summary>
	[System.NonSerialized]
	static bool
		gestureHorizontalLine = false,
		gestureVerticalLine = false,
		gestureDiagonalLine = false,
		gestureDoubleVerticalLine = false;
	[System.NonSerialized]
	static float lastGestureVerticalLine;
	[System.NonSerialized]
	static bool
		gestureTap = false,
		gestureDoubleTap = false;

	/// <summary>
	/// Awake this instance.
	/// Setting up board is directly accessable through the static variable 'board'.
	/// </summary>
	public void Awake()
	{
		board = this;
		gestureProperties = _gestureProperties;
	}
	
	/// <summary>
	/// Update this instance.
	/// Makes debugging gesture possible through the very confusing 'debugGestureDoubleVerticalLine' bool in the editor.
	/// </summary>
	public void Update()
	{	
		// This is a one-shot inspector trigger: it raises the flag once and then clears itself, so
		// ticking the box again fires it again.
		if(debugGestureDoubleVerticalLine)
		{
			gestureDoubleVerticalLine = true;
			debugGestureDoubleVerticalLine = false;
		}
	}

	/// <summary>
	/// Triggers when the touch board was either pressed or released.
	/// Checks what actions to take based on active touches and coopmode.
	/// When the board is pressed, be the only option to add a touch effect by calling createTouchEffect.
	/// When the board is released, there are 2 options. To remove a touch when the touch is not a gesture,
	/// or to check if the touch is a gesture and when it is, remove the touch as well.
	/// </summary>
	/// <param name="_pressed">Was the touch board pressed</param>
	public void OnPress(bool _pressed)
	{
		// In coop mode only the coop character's turn takes input, and the same check guards
		// OnDrag.
		if(WeltadexGame.coopMode == CoopModes.None || WeltadexGame.currentChar == WeltadexGame.coopChar)
		{
			pressed = _pressed;
		
			if(pressed)
				createTouchEffect(UICamera.currentTouchID);
			else
			{		
				// The gesture check has to run before removal, because checkForGesture looks the
				// effect up by touch ID and finds nothing once it has been removed.
				checkForGesture(UICamera.currentTouchID);
				removeTouchEffect(UICamera.currentTouchID);
			}
		}
		// A release after the turn changed still removes the effect its press made.
		else if(!_pressed)
			removeTouchEffect(UICamera.currentTouchID);
	}

	/// <summary>
	/// Triggers when the drag touch vector2 has changed.
	/// The vector2 from the new partialDelta is added/summed up to the full vector2 delta.
	/// Moves the WeltadexTouchEffect element based on its own moveDelta.
	/// Setting up a checkForGestureAfterStatic "timer" here. In order to make sure that the controller,
	/// whether its mouse or touch screen, is still moving. In this case, checking for gestures makes sense.
	/// </summary>
	/// <param name="partialDelta">Partial delta that has changed the amount it was dragged think</param>
	public void OnDrag(Vector2 partialDelta)
	{
		if(WeltadexGame.coopMode == CoopModes.None || WeltadexGame.currentChar == WeltadexGame.coopChar)
		{
			// getTouchEffect returns null when this touch ID has no effect, for example when the
			// press was ignored by the coop check but the drag was not; such a drag is ignored too.
			WeltadexTouchEffect touch = getTouchEffect(UICamera.currentTouchID);
			if(touch == null)
				return;
			
			touch.transform.localPosition += (Vector3)partialDelta;
			touch.dragFullDelta += partialDelta;
			
			// The check runs only when the finger restarts after standing still for
			// checkForGestureAfterStatic. With 0.2, a drag that follows a 0.25 s pause is
			// evaluated, and so is the very first drag, because lastDrag starts at 0.
			if(Time.time >= touch.lastDrag + gestureProperties.checkForGestureAfterStatic)
				checkForGesture(touch);
			
			touch.lastDrag = Time.time;
		}
	}
	
	/// <summary>
	/// Triggers when a Double Click is detected.
	/// </summary>
	public void OnDoubleClick()
	{	
		gestureTap = false;
		gestureDoubleTap = true;
		WeltadexGame.debugLog("DoubleTap gesture detected.");
	}

	/// <summary>
	/// Checks for gesture.
	/// Checks the full drag delta of a touch effect for a gesture and resets the delta afterwards.
	/// Uses the checkGestureAngleAndMagnitude function.
	/// </summary>
	/// <param name="touchEffect">The touch effect to be looked at</param>
	public void checkForGesture(WeltadexTouchEffect touchEffect)
	{
		// Diagonal is tested first, so a drag that also fits horizontal or vertical is taken as
		// diagonal. The order decides which gesture wins.
		if(checkGestureAngleAndMagnitude(touchEffect.dragFullDelta, TouchGestures.DiagonalLine))
		{
			gestureDiagonalLine = true;
			WeltadexGame.debugLog("DiagonalLine gesture detected.");
		}
		else if(checkGestureAngleAndMagnitude(touchEffect.dragFullDelta, TouchGestures.HorizontalLine))
		{
			gestureHorizontalLine = true;
			WeltadexGame.debugLog("HorizontalLine gesture detected.");
		}
		else if(checkGestureAngleAndMagnitude(touchEffect.dragFullDelta, TouchGestures.VerticalLine))
		{
			gestureVerticalLine = true;
			WeltadexGame.debugLog("VerticalLine gesture detected.");
			
			// A second vertical line within doubleLineTimeDifferenceMax of the previous one turns
			// into a double line. With 0.2, lines at 1.00 s and 1.15 s give DoubleVerticalLine.
			if(gestureVerticalLine && Time.time <= lastGestureVerticalLine + gestureProperties.doubleLineTimeDifferenceMax)
			{
				gestureVerticalLine = false;
				gestureDoubleVerticalLine = true;
				WeltadexGame.debugLog("DoubleVerticalLine gesture detected.");
			}
			
			// This is updated for every vertical line, including one that just completed a double,
			// so a third quick line can make another double.
			lastGestureVerticalLine = Time.time;
		}
		
		// The reset makes the next check measure only movement made after this one, so a single
		// long drag does not keep firing the same gesture.
		touchEffect.dragFullDelta = Vector2.zero;
	}
	
	/// <summary>
	/// Checks for gesture.
	/// Looks up the touch effect of the touch and checks it for a gesture; a touch without an effect
	/// has none.
	/// </summary>
	/// <param name="touchID">Touch I.</param>
	public void checkForGesture(int touchID)
		{ WeltadexTouchEffect touchEffect = getTouchEffect(touchID); if(touchEffect != null) checkForGesture(touchEffect); }
	
	/// <summary>
	/// Checks the gesture angle and magnitude.
	/// About the angle. The angle between the dragdelta and the gesture is corrected to be between 0-180 degres.
	/// It checks if either angle[0} or angle[1] is less than the gestureproperties angle.
	/// About the magnitude. It specifies how far the touch has to be draged in order to detect the gesture.
	/// </summary>
	/// <param name="dragDelta">Drag delta</param>
	/// <param name="gesture">Gesture.</param>
	/// <returns>boolean</returns>
	public bool checkGestureAngleAndMagnitude(Vector2 dragDelta, TouchGestures gesture)
	{	
		bool gestureCheck = false;
		float angle;
		float angle2;
		float angle3;
		float angle4;
			
		switch(gesture)
		{
		case TouchGestures.HorizontalLine:
			// Comparing the drag and its negation accepts both directions of the line, for example
			// both left and right swipes.
			angle = Vector2.Angle(dragDelta, gestureProperties.horizontalLine);
			angle2 = Vector2.Angle(-dragDelta, gestureProperties.horizontalLine);
			
			if(angle <= gestureProperties.gestureAngleThreshold || angle2 <= gestureProperties.gestureAngleThreshold)
				if(dragDelta.magnitude >= gestureProperties.horizontalLine.magnitude)
					gestureCheck = true;
		
			break;
			
		case TouchGestures.VerticalLine:
			angle = Vector2.Angle(dragDelta, gestureProperties.verticalLine);
			angle2 = Vector2.Angle(-dragDelta, gestureProperties.verticalLine);
			
			if(angle <= gestureProperties.gestureAngleThreshold || angle2 <= gestureProperties.gestureAngleThreshold)
				if(dragDelta.magnitude >= gestureProperties.verticalLine.magnitude)
					gestureCheck = true;
		
			break;
			
		case TouchGestures.DiagonalLine:
			angle = Vector2.Angle(dragDelta, gestureProperties.diagonalLine);
			angle2 = Vector2.Angle(-dragDelta, gestureProperties.diagonalLine);
			// Mirroring x or y also matches the other diagonal, so all four diagonal directions
			// pass.
			angle3 = Vector2.Angle(Vector2.Scale(dragDelta, new Vector2(-1, 1)), gestureProperties.diagonalLine);
			angle4 = Vector2.Angle(Vector2.Scale(dragDelta, new Vector2(1, -1)), gestureProperties.diagonalLine);
			
			if(angle <= gestureProperties.gestureAngleThreshold || angle2 <= gestureProperties.gestureAngleThreshold ||
			   angle3 <= gestureProperties.gestureAngleThreshold || angle4 <= gestureProperties.gestureAngleThreshold)
				if(dragDelta.magnitude >= gestureProperties.diagonalLine.magnitude)
					gestureCheck = true;
	
			break;
		}
	
		return gestureCheck;
	}
	
	/// <summary>
	/// Creates the touch effect.
	/// Uses an instantiated touchEffectEzzil.effectPrefab or touchEffectWeltadex.effectPrefab.
	/// The instantiated effect is pushed (added to) the touchEffects array.
	/// </summary>
	/// <param name="touchID">Touch ID</param>
	public void createTouchEffect(int touchID)
	{
		ParticleSystem instantiatedEffect = touchEffectWeltadex.effectPrefab;
		Color instantiatedHighlightColor = touchEffectWeltadex.highlightColor;
		float instantiatedEmissionRate = touchEffectWeltadex.highlightEmissionRate;
		
		if(WeltadexGame.currentChar == Chars.Ezzil)
		{
			instantiatedEffect = touchEffectEzzil.effectPrefab;
			instantiatedHighlightColor = touchEffectEzzil.highlightColor;
			instantiatedEmissionRate = touchEffectEzzil.highlightEmissionRate;
		}
		
		// The effect starts at the origin and is moved under the finger once it is parented.
		ParticleSystem effectInstantiate = (ParticleSystem)Instantiate(instantiatedEffect, Vector3.zero, Quaternion.identity);
		
		effectInstantiate.transform.parent = dynamicPanel;
		// This converts screen pixels into panel space, assuming the panel's origin sits at the
		// screen centre. A touch at (800, 450) on a 1600x900 screen lands at (0, 0).
		effectInstantiate.transform.localPosition = new Vector3(UICamera.lastTouchPosition.x - Screen.width/2,
												  UICamera.lastTouchPosition.y - Screen.height/2, 0);
		effectInstantiate.transform.localScale = new Vector3(15f, 15f, 15f);
		effectInstantiate.Play();
		
		touchEffects.push(WeltadexTouchEffect.create(effectInstantiate, touchID, instantiatedHighlightColor, instantiatedEmissionRate));
	}
	
	/// <summary>
	/// Removes the touch effect.
	/// Stop emitting particles.
	/// Clacks on the particle system duration + start delay before the instantiated object is destroyed.
	/// </summary>
	/// <param name="touchID">Touch I</param>
	public void removeTouchEffect(int touchID)
	{
		for(int i = 0; i < touchEffects.length; i++)
		{
			WeltadexTouchEffect removeTouchEffect = (WeltadexTouchEffect)touchEffects[i];
			
			if(removeTouchEffect.touchID == touchID)
			{
				removeTouchEffect.effect.enableEmission = false;
				// The object lives on for one particle lifetime plus the start delay, so particles
				// already emitted can fade instead of vanishing.
				float destroyDelay = removeTouchEffect.effect.startLifetime + removeTouchEffect.effect.startDelay;
				
				// Removing inside the loop is safe only because of the break right after it.
				touchEffects.RemoveAt(i);
				Destroy(removeTouchEffect.effect.gameObject, destroyDelay);
				
				break;
			}
		}
	}

	/// <summary>
	/// Gets a touch effect.
	/// </summary>
	/// <returns>The touch effect.</returns>
	/// <param name="touchID">Touch I</param>
	public WeltadexTouchEffect getTouchEffect(int touchID)
	{
		WeltadexTouchEffect getTouchEffect = null;
		
		foreach(WeltadexTouchEffect obj in touchEffects)
		{	
			if(obj.touchID == touchID)
			{
				getTouchEffect = obj;
				break;
			}
		}
		
		return getTouchEffect;
	}
	
	/// <summary>
	/// Improves checking for gesture so you dont need to have the gesture checked in this class.
	/// The not implemented gestures are checked for as well.
	/// Has priority if two gestures are true.
	/// </summary>
	/// <returns>The gesture.</returns>
	/// <param name="gesture">Gesture</param>
	public static bool GetGesture(TouchGestures gesture)
	{
		bool getGesture = false;
		
		switch(gesture)
		{
		case TouchGestures.HorizontalLine:
			getGesture = gestureHorizontalLine;
			break;
		case TouchGestures.VerticalLine:
			// While a double vertical line is pending, the single vertical line is reported as
			// false and cleared, so one swipe never counts as both.
			if(gestureDoubleVerticalLine)
			{
				getGesture = false;
				gestureVerticalLine = false;
			}
			else
				getGesture = gestureVerticalLine;
			
			break;
		case TouchGestures.DiagonalLine:
			getGesture = gestureDiagonalLine;
			break;
		case TouchGestures.DoubleVerticalLine:
			getGesture = gestureDoubleVerticalLine;
			break;
		case TouchGestures.Tap:
			getGesture = gestureTap;
			break;
		case TouchGestures.DoubleTap:
			getGesture = gestureDoubleTap;
			break;
		}
		
		return getGesture;
	}
	
	/// <summary>
	/// Resets a gesture.
	/// The not implemented gestures are also resetted.
	/// </summary>
	/// <param name="gesture">Gesture</param>
	public static void ResetGesture(TouchGestures gesture)
	{		
		switch(gesture)
		{
		case TouchGestures.HorizontalLine:
			gestureHorizontalLine = false;
			break;
		case TouchGestures.VerticalLine:
			gestureVerticalLine = false;
			break;
		case TouchGestures.DiagonalLine:
			gestureDiagonalLine = false;
			break;
		case TouchGestures.DoubleVerticalLine:
			gestureDoubleVerticalLine = false;
			break;
		case TouchGestures.Tap:
			gestureTap = false;
			break;
		case TouchGestures.DoubleTap:
			gestureDoubleTap = false;
			break;
		}
	}
}
