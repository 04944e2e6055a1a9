/*
 * Virtual joystick that reads either NGUI drag and press events or device gyro tilt, and exposes
 * them through GetAxis and GetTapDown. Awake loads sensitivity and the gyro flag from PlayerPrefs.
 * Start and the normalizedSensitivity setter derive the move and dead radii from sensitivity. Each
 * Update first handles tap and release timing, which may return the stick to its origin, then
 * turns the stick offset or the gyro attitude into axis values in -1..1. In coop mode, press and
 * drag input is taken only while the current character is the coop character.
 */
using UnityEngine;
using Boo.Lang;

public class WeltadexTouchstick : MonoBehaviour
{
		public float _normalizedSensitivity = 0.5f;
		
		public FloatMinMax moveRadius;
		public FloatMinMax deadRadius;
		
		private float currentMoveRadius;
		private float currentDeadRadius;
		
		public float tapTime = 0.3f;
		
		/// <summary>
		/// Gyro angle ranges in degrees. The axis ranges in use are blended between the Max and Min
		/// pairs by sensitivity.
		/// </summary>
		public FloatMinMax gyroXRangeMax = new FloatMinMax(315, 45);
		public FloatMinMax gyroXRangeMin = new FloatMinMax(352, 8);
		
		public FloatMinMax gyroYRangeMax = new FloatMinMax(270, 360);
		public FloatMinMax gyroYRangeMin = new FloatMinMax(308, 322);
		
		public FloatMinMax gyroDeadRange =  new FloatMinMax(3, 10);
		
		internal bool gyro;

		internal float axisHorizontal;
		internal float axisVertical;
		
		private Vector3 originPos;
		
		private bool resetted = true;
		
		private bool tap;
		/// <summary>
		/// Counts down from tapTime after release. A new press while it is still running counts as
		/// a tap.
		/// </summary>
		private float timeTillTabRelease;
		
		private bool pressed;
		
		private Vector2 dragFullDelta = Vector2.zero;
		
		
		
		public void Awake()
{
	originPos = transform.localPosition;
	// A stored value, 0 included, replaces the default; with none stored the default stays.
	if(PlayerPrefs.HasKey("touchstickSensitivity")) _normalizedSensitivity = PlayerPrefs.GetFloat("touchstickSensitivity");
	// The value is expected as "True" or "False". Convert.ToBoolean throws on any other non-empty
	// text.
	if(!string.IsNullOrEmpty(PlayerPrefs.GetString("gyro"))) gyro = System.Convert.ToBoolean(PlayerPrefs.GetString("gyro"));
}

		public void Start()
{
	setCurrentRadiuses();
}
		
		public void Update()
{
	checkForTabRelease();
	calculateAxis();
}

		public virtual void setCurrentRadiuses()
{
	// Sensitivity 0 gives the largest radius and 1 the smallest. For moveRadius min 50 and max
	// 100, 0.5 gives 75.
	currentMoveRadius = WeltadexUtils.map(_normalizedSensitivity, 0, 1, moveRadius.max, moveRadius.min);
	currentDeadRadius = WeltadexUtils.map(_normalizedSensitivity, 0, 1, deadRadius.max, deadRadius.min);
}
		
		public void OnPress(bool _pressed)
{
	// When input is gated off, pressed keeps its previous value.
	if(WeltadexGame.coopMode == CoopModes.None || WeltadexGame.currentChar == WeltadexGame.coopChar)pressed = _pressed;
}

		public void OnDrag(Vector2 partialDelta)
{
	if(!gyro) if(WeltadexGame.coopMode == CoopModes.None || WeltadexGame.currentChar == WeltadexGame.coopChar) {
		
		// Deltas accumulate, so the stick follows the finger from its origin. Clamping by
		// magnitude keeps it inside a circle of currentMoveRadius.
		dragFullDelta += partialDelta;

		Vector2 clampedDragDelta = Vector2.ClampMagnitude(dragFullDelta, currentMoveRadius);
		
		float touchstickPosX = originPos.x + clampedDragDelta.x;
		transform.localPosition = new Vector3(touchstickPosX, transform.localPosition.y, transform.localPosition.z);
		
		float touchstickPosY = originPos.y + clampedDragDelta.y;
		transform.localPosition = new Vector3(transform.localPosition.x, touchstickPosY, transform.localPosition.z);
		
	}
}

		public virtual void checkForTabRelease()
{
	if(timeTillTabRelease > 0 && !pressed) timeTillTabRelease -= Time.deltaTime;	
	else if(pressed)
	{
		// Trace with tapTime 0.3: a first press sets the timer to 0.3. Release lets it run down.
		// Pressing again with 0.1 left sets tap because 0.1 < 0.3 and no reset has happened.
		// Waiting past 0.3 lets the final branch reset, and the next press is not a tap.
		if(timeTillTabRelease < tapTime && !resetted) tap = true;
		resetted = false;
		timeTillTabRelease = tapTime;
	}
	else {
		tap = false;
		// The stick stays displaced until tapTime after release, then returns to origin here on
		// every idle frame.
		reset ();
	}
}

		public virtual void reset()
{
	transform.localPosition = originPos;
	dragFullDelta = Vector2.zero;
	
	resetted = true;
}

		public virtual void calculateAxis()
{
	if(gyro)
	{
		
		var _tempXRangeMax = WeltadexUtils.map(_normalizedSensitivity, 0, 1, gyroXRangeMax.max, gyroXRangeMin.max);
		var _tempXRangeMin = WeltadexUtils.map(_normalizedSensitivity, 0, 1, gyroXRangeMax.min, gyroXRangeMin.min);
		
		var _tempYRangeMax = WeltadexUtils.map(_normalizedSensitivity, 0, 1, gyroYRangeMax.max, gyroYRangeMin.max);
		var _tempYRangeMin = WeltadexUtils.map(_normalizedSensitivity, 0, 1, gyroYRangeMax.min, gyroYRangeMin.min);
		
		var _tempDeadRange = WeltadexUtils.map(_normalizedSensitivity, 0, 1, gyroDeadRange.max, gyroDeadRange.min);
		
		// Angles below 90 degrees map from the dead range up to the max range onto 0..1. Example
		// at sensitivity 0: dead 10 and max 45 give 27.5 degrees → 0.5. Higher angles map onto
		// -1..0.
		if(!(Input.gyro.attitude.eulerAngles.x >= 90))axisHorizontal = Mathf.Clamp(WeltadexUtils.map(Input.gyro.attitude.eulerAngles.x, 0+_tempDeadRange, _tempXRangeMax, 0, 1), 0, 1);
		else axisHorizontal = Mathf.Clamp(WeltadexUtils.map(Input.gyro.attitude.eulerAngles.x, _tempXRangeMin, 360-_tempDeadRange, -1, 0), -1, 0);
		
		// Y between 180 and 315 maps to -1..0, and Y in [0, 90) gives full 1. Anything else maps
		// from 315 plus the dead range toward the max onto 0..1, clamped.
		if(!(Input.gyro.attitude.eulerAngles.y >= 315) && !(Input.gyro.attitude.eulerAngles.y <= 180))
		{
			axisVertical = Mathf.Clamp(WeltadexUtils.map(Input.gyro.attitude.eulerAngles.y, _tempYRangeMin, 315-_tempDeadRange, -1, 0), -1, 0);
		}
		else if(!(Input.gyro.attitude.eulerAngles.y < 0) && !(Input.gyro.attitude.eulerAngles.y >= 90)) axisVertical = 1;
		
		else axisVertical = Mathf.Clamp(WeltadexUtils.map(Input.gyro.attitude.eulerAngles.y, 315+_tempDeadRange, _tempYRangeMax, 0, 1), 0, 1);

	}
	else
	{
		var touchstickPosition = transform.localPosition - originPos;
		
        // Offsets inside the dead radius read as 0. Beyond it, values scale linearly to ±1 at the
        // move radius. Example: dead 10, move 75 and x 42.5 give 32.5/65 = 0.5.
        if(Mathf.Abs(touchstickPosition.x) <= currentDeadRadius) axisHorizontal = 0;
        else if(touchstickPosition.x > 0) axisHorizontal = WeltadexUtils.map(touchstickPosition.x, currentDeadRadius, currentMoveRadius, 0, 1);
        else axisHorizontal = WeltadexUtils.map(touchstickPosition.x, -currentDeadRadius, -currentMoveRadius, 0, -1);
        
        if(Mathf.Abs(touchstickPosition.y) <= currentDeadRadius) axisVertical = 0;
        else if(touchstickPosition.y > 0) axisVertical =  WeltadexUtils.map(touchstickPosition.y, currentDeadRadius, currentMoveRadius, 0, 1);
        else axisVertical =  WeltadexUtils.map(touchstickPosition.y, -currentDeadRadius, -currentMoveRadius, 0, -1);
    }
}

		public virtual float GetAxis(string axis)
{
	var returnAxis = 0.0f;
	switch(axis)
	{
	// Names other than these two return 0.
	case "Horizontal":
		returnAxis = axisHorizontal;
		break;
	case "Vertical":
		returnAxis  = axisVertical;
		break;
	}
	return returnAxis;
}

		public virtual bool GetTapDown()
{
	var returnTap = tap;
	// Reading consumes the tap, so each tap is reported to only one caller, once.
	tap = false;
	
	return returnTap;
}

	public virtual float normalizedSensitivity {
		get {
			return _normalizedSensitivity;
		}
		set {
			// Values are clamped to 0..1 and the radii are recomputed, but the result is not
			// written back to PlayerPrefs.
			_normalizedSensitivity = Mathf.Clamp01(value);
			setCurrentRadiuses();
		}
	}
}
