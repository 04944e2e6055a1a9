/*
 * Turns Leap frames into game input once per Update. A left hand is calibrated to a still
 * reference pose and then drives two smoothed axes and two left-hand gestures. Right-hand swipes
 * and circles become line and circle flags, each with a particle effect, and a pointer effect
 * follows the frontmost finger. setStaticVars, called from Awake, copies inspector values into
 * static fields, so the static accessors GetAxis, GetGesture and ResetGesture and the effect
 * factories work without an instance reference. Update runs four steps in a fixed order over one
 * shared currentFrame, and gesture flags stay set until ResetGesture clears them.
 */
using System;
using UnityEngine;
using Array = UnityScript.Lang.Array;

[Serializable]
public class WeltadexTouchlessActionBoard : MonoBehaviour
{
	/// <summary>
	/// Set to the instance in setStaticVars; with several boards the last one to run Awake is kept.
	/// </summary>
	[NonSerialized]
	public static WeltadexTouchlessActionBoard controller;

	public bool receiveInput = true;

	/// <summary>
	/// Every static field that has an underscore-prefixed instance twin is filled from that twin in
	/// setStaticVars, so static methods such as createTouchlessEffect can use inspector values.
	/// </summary>
	[NonSerialized]
	public static ParticleSystem touchlessEffectPrefab;

	public ParticleSystem _touchlessEffectPrefab;
	
	[NonSerialized]
	public static UISprite touchlessEffectRingPrefab;

	public UISprite _touchlessEffectRingPrefab;

	[NonSerialized]
	public static ParticleSystem touchlessGestureEffectWeltadexPrefab;

	public ParticleSystem _touchlessGestureEffectWeltadexPrefab;

	[NonSerialized]
	public static ParticleSystem touchlessGestureEffectEzzilPrefab;

	public ParticleSystem _touchlessGestureEffectEzzilPrefab;

	[NonSerialized]
	public static Transform dynamicPanel;

	public Transform _dynamicPanel;

	[NonSerialized]
	public static Camera cam;

	public Camera _cam;

	[NonSerialized]
	public static float overScaleFactor;

	public float _overScaleFactor = 1f;
	
	[NonSerialized]
	public static TouchlessGestureProperties gestureProperties;

	public TouchlessGestureProperties _gestureProperties;

	/// <summary>
	/// Taken from the board's local scale and truncated to an int, so a scale x of 1024.7 gives
	/// 1024.
	/// </summary>
	[NonSerialized]
	public static int boardWidth;

	[NonSerialized]
	public static int boardHeight;

	/// <summary>
	/// Created in Start; until then Update reads no frames.
	/// </summary>
	private Leap.Controller leap;

	/// <summary>
	/// Refreshed once at the top of each active Update, before any process step reads it, so all
	/// steps of one frame see the same Leap data.
	/// </summary>
	[NonSerialized]
	private static Leap.Frame currentFrame;

	private Leap.Pointable frontmostPointable;

	/// <summary>
	/// -1 before any finger was seen; together with a null menuTouchlessEffect, the first valid
	/// finger always gets a new pointer effect.
	/// </summary>
	private int frontmostPointableId = -1;

	private WeltadexTouchlessEffect menuTouchlessEffect;

	[NonSerialized]
	public static Leap.InteractionBox interactionBox;

	/// <summary>
	/// Holds WeltadexTouchlessGesture wrappers looked up by Leap gesture id through getGesture; a
	/// wrapper is dropped once it is complete and older than the current frame.
	/// </summary>
	[NonSerialized]
	public static Array gestures;

	/// <summary>
	/// Effects spawned for recognized gestures; updated every frame and dropped from the list once
	/// their lifetime reaches 0.
	/// </summary>
	[NonSerialized]
	public static Array gestureEffects;

	/// <summary>
	/// Kept in 0..1 by the map calls below, which turn it into dead zones, thresholds and smoothing
	/// factors; Awake may replace it from PlayerPrefs.
	/// </summary>
	[NonSerialized]
	public static float normalizedSensitivity = 0.5f;

	[NonSerialized]
	public static bool useMenuTouchless = true;

	[NonSerialized]
	public static bool useLeftHand;

	[NonSerialized]
	public static bool useGestures;

	/// <summary>
	/// Moves None, then Messuring, then Calibrated while the left hand stays tracked; any frame
	/// without a qualifying left hand puts it back to None.
	/// </summary>
	[NonSerialized]
	public static LeftHandCalibrationState leftHandCalibrationState = LeftHandCalibrationState.None;

	[NonSerialized]
	private static Leap.Hand leftHand = Leap.Hand.Invalid;

	/// <summary>
	/// While measuring, this and initialLeftHandDirection hold the previous frame's pose; once
	/// calibrated they are no longer written and serve as the neutral pose for axes and left-hand
	/// gestures.
	/// </summary>
	[NonSerialized]
	private static Leap.Vector initialLeftHandPosition = Leap.Vector.Zero;

	[NonSerialized]
	private static Leap.Vector initialLeftHandDirection = Leap.Vector.Zero;

	[NonSerialized]
	public static float messuringCountdown;

	[NonSerialized]
	private static float messuringCountdownTime;

	public float _messuringCountdownTime = 0.5f;

	/// <summary>
	/// Compared with both the position difference and the direction difference between consecutive
	/// frames; a difference of unit directions can reach 2, so the same threshold is looser for
	/// direction than for position.
	/// </summary>
	[NonSerialized]
	private static float calibrationStillThreshold;

	public float _calibrationStillThreshold = 1.15f;

	/// <summary>
	/// Each gesture flag is set on detection and stays true until ResetGesture clears it; reading
	/// it through GetGesture does not clear it.
	/// </summary>
	[NonSerialized]
	private static bool gestureHorizontalLine;

	[NonSerialized]
	private static bool gestureVerticalLine;

	[NonSerialized]
	private static bool gestureDiagonalLine;

	[NonSerialized]
	private static bool gestureCircle;

	[NonSerialized]
	private static bool gestureLeftHandPitchUp;

	/// <summary>
	/// Cooldown in seconds: after a pitch-up is detected, another one cannot fire until this has
	/// counted down to 0 or below.
	/// </summary>
	[NonSerialized]
	private static float gestureLeftHandPitchUpAvailableIn;

	[NonSerialized]
	private static float gestureLeftHandPitchUpAvailableInTime;

	public float _gestureLeftHandPitchUpAvailableInTime = 1f;
	
	[NonSerialized]
	private static bool gestureLeftHandMoveUp;

	[NonSerialized]
	private static float gestureLeftHandMoveUpAvailableIn;

	[NonSerialized]
	private static float gestureLeftHandMoveUpAvailableInTime;

	public float _gestureLeftHandMoveUpAvailableInTime = 0.35f;

	[NonSerialized]
	private static float showMenuInTime;

	public float _showMenuInTime = 8;

	/// <summary>
	/// Counts down while a calibrated-once left hand is missing; at 0 processMenuTouchlessEffect
	/// opens the game menu.
	/// </summary>
	[NonSerialized]
	private static float showMenuIn;

	/// <summary>
	/// axisHorizontal and axisVertical hold smoothed values in -1..1 that GetAxis returns; losing
	/// the left hand sets both to 0 at once.
	/// </summary>
	[NonSerialized]
	private static float axisHorizontal;

	[NonSerialized]
	private static float axisVertical;

	public virtual void Awake()
	{
		// Runs in Awake, so other scripts reading the static fields in their own Start see them
		// already filled.
		setStaticVars();
		// A stored value, 0 included, replaces the default; with none stored the default stays.
		if (PlayerPrefs.HasKey("leapSensitivity"))
			normalizedSensitivity = PlayerPrefs.GetFloat("leapSensitivity");
	}

	/// <summary>
	/// Besides copying inspector values, this refills the menu countdown and replaces gestures and
	/// gestureEffects with empty arrays, so calling it again drops all tracked gestures and effect
	/// references.
	/// </summary>
	public virtual void setStaticVars()
	{
		controller = this;
		cam = _cam;
		boardWidth = (int)transform.localScale.x;
		boardHeight = (int)transform.localScale.y;
		overScaleFactor = _overScaleFactor;
		touchlessEffectPrefab = _touchlessEffectPrefab;
		touchlessEffectRingPrefab = _touchlessEffectRingPrefab;
		touchlessGestureEffectEzzilPrefab = _touchlessGestureEffectEzzilPrefab;
		touchlessGestureEffectWeltadexPrefab = _touchlessGestureEffectWeltadexPrefab;
		gestureProperties = _gestureProperties;
		dynamicPanel = _dynamicPanel;
		calibrationStillThreshold = _calibrationStillThreshold;
		messuringCountdownTime = _messuringCountdownTime;
		gestureLeftHandPitchUpAvailableInTime = _gestureLeftHandPitchUpAvailableInTime;
		gestureLeftHandMoveUpAvailableInTime = _gestureLeftHandMoveUpAvailableInTime;
		showMenuInTime = _showMenuInTime;
		showMenuIn = showMenuInTime;
		gestures = new Array();
		gestureEffects = new Array();
	}

	public virtual void Start()
	{
		// Only circle and swipe gestures are enabled, so these are the only types processGestures
		// can receive and checkForGesture handles.
		leap = new Leap.Controller();
		leap.EnableGesture(Leap.Gesture.GestureType.TYPE_CIRCLE);
		leap.EnableGesture(Leap.Gesture.GestureType.TYPE_SWIPE);
	}

	/// <summary>
	/// The order matters: processLeftHand updates leftHand before processGestures compares gesture
	/// hands with its id, new effects exist before updateGestureEffects runs, and the menu step
	/// reads the calibration state set in this frame.
	/// </summary>
	public virtual void Update()
	{
		// A disconnected device gives frames without hands, so a lost device counts as a lost hand.
		if (leap != null && receiveInput)
		{
			currentFrame = leap.Frame();
			// Exposed for other code; nothing here reads it.
			interactionBox = currentFrame.InteractionBox;
			processLeftHand();
			processGestures();
			updateGestureEffects();
			processMenuTouchlessEffect();
		}
	}

	public virtual void processLeftHand()
	{
		if (useLeftHand)
		{
			// The leftmost hand is only the first candidate; a hand with the already tracked left
			// hand's id replaces it, so a chosen left hand stays chosen even if another hand moves
			// further left.
			Leap.Hand hand = currentFrame.Hands.Leftmost;
			Leap.Vector position = hand.PalmPosition;
			if (currentFrame.Hands.Count > 0 && leftHand.IsValid)
			{
				foreach (Leap.Hand touchlessLeftHand in currentFrame.Hands)
				{
					if (touchlessLeftHand.IsValid && touchlessLeftHand.Id == leftHand.Id)
					{
						hand = touchlessLeftHand;
						position = hand.PalmPosition;
						break;
					}
				}
			}
			if (hand.IsValid == true)
			{
				// A new hand qualifies only with its palm at negative x; a hand that doesn't
				// qualify, such as a single hand at x = 80 that isn't the tracked one, falls
				// through to the reset at the end.
				if (position.x < 0 || hand.Id == leftHand.Id)
				{
					leftHand = hand;
					Leap.Vector direction = leftHand.Direction;
					switch (leftHandCalibrationState)
					{
						case LeftHandCalibrationState.None:
							// The reference pose is not set in this case, so the first measuring
							// frame compares against the zero vectors, usually exceeds the
							// threshold and restarts the countdown before storing a real pose.
							messuringCountdown = messuringCountdownTime;
							// A returning hand refills the menu countdown, so the menu does not
							// open while the user is recalibrating.
							resetShowMenuIn();
							leftHandCalibrationState = LeftHandCalibrationState.Messuring;
							WeltadexTouchless.debugLog
							(
								"LeftHand calibration started: Place your left Hand in a comfortable position and hold still!"
							);
							break;
						case LeftHandCalibrationState.Messuring:
							// Movement is measured between consecutive frames, not from a fixed
							// origin; with the default 0.5 s, the hand must stay under the
							// threshold on every frame for 0.5 s of WeltadexGameMenu.deltaTime.
							Leap.Vector posDifference = initialLeftHandPosition - position;
							Leap.Vector dirDifference = initialLeftHandDirection - direction;
							if
							(
								posDifference.Magnitude >= calibrationStillThreshold
								||
								dirDifference.Magnitude >= calibrationStillThreshold
							)
							{
								messuringCountdown = messuringCountdownTime;
							}
							else
							{
								messuringCountdown -= WeltadexGameMenu.deltaTime;
								if (messuringCountdown <= 0)
								{
									leftHandCalibrationState = LeftHandCalibrationState.Calibrated;
									// The first calibration hides the waiting overlay for good;
									// later calibrations fade the leapCalibrating label to alpha 0
									// over 0.3 s, which the alpha check in the reset below depends
									// on.
									if (WeltadexGame.controller && WeltadexTouchless.calibratedOnce == false)
									{
										WeltadexGame.generalInterface.hud.waitForLeapCalibrationOverlay.
											gameObject.SetActive(false);
										WeltadexTouchless.calibratedOnce = true;
									}
									else if (WeltadexGame.controller)
										TweenAlpha.Begin
										(
											WeltadexGame.generalInterface.hud.leapCalibrating.gameObject,
											0.3f, 0
										);
									WeltadexTouchless.debugLog
									(
										"LeftHand calibrated!"
									);
									// Counterpart of the pauseOverTime(true, …) call made when the
									// hand is lost.
									WeltadexGame.pauseOverTime(false, 0.3f);
								}
							}
							initialLeftHandPosition = position;
							initialLeftHandDirection = direction;
							break;
						case LeftHandCalibrationState.Calibrated:
							// Horizontal panning uses the absolute yaw of the hand, not its change
							// from calibration; higher sensitivity lowers both yaw bounds and
							// raises the smoothing factor.
							float normalizedPanSensitivity = WeltadexUtils.map
							(
								normalizedSensitivity, 0, 1, 0.1f, 0.8f
							);
							// Yaw below panYawMin is a dead zone and yaw beyond panYawMax is full
							// deflection; the arguments set 0.3..0.6 at sensitivity 0 and
							// 0.1..0.25 at 1.
							float panYawMin = WeltadexUtils.map
							(
								normalizedSensitivity, 0, 1, 0.3f, 0.1f
							);
							float panYawMax = WeltadexUtils.map
							(
								normalizedSensitivity, 0, 1, 0.6f, 0.25f
							);
							if (direction.Yaw >= 0)
							{
								// Mathf.Lerp moves the axis a fixed fraction toward the clamped
								// target each frame: with factor 0.5 and target 1 it goes 0, 0.5,
								// 0.75, 0.875.
								axisHorizontal = Mathf.Lerp
								(
									axisHorizontal, 
									Mathf.Clamp
									(
										WeltadexUtils.map
										(
											direction.Yaw, 
											panYawMin, panYawMax,
											0, 1
										), 0, 1
									),
									normalizedPanSensitivity
								);
							}
							else
							{
								// Mirror of the positive branch: yaw from -panYawMax to -panYawMin
								// maps onto -1..0, and the clamp keeps, for example, yaw -0.9 at
								// -1.
								axisHorizontal = Mathf.Lerp
								(
									axisHorizontal,
									Mathf.Clamp
									(
										WeltadexUtils.map
										(
											direction.Yaw,
											-panYawMax, -panYawMin,
											-1, 0
										), -1, 0
									),
									normalizedPanSensitivity
								);
							}
							// Vertical movement is measured from the calibrated reference
							// position, unlike yaw, so it depends on where the hand was held
							// still.
							Leap.Vector posChange = position - initialLeftHandPosition;
							float normalizedMoveSensitivity = WeltadexUtils.map
							(
								normalizedSensitivity, 0, 1, 0.1f, 0.6f
							);
							float posZMin = WeltadexUtils.map
							(
								normalizedSensitivity, 0, 1, 6, 1
							);
							float posZMax = WeltadexUtils.map
							(
								normalizedSensitivity, 0, 1, 60, 10
							);
							// "z" in touchless equals upside down "y"
							if (posChange.z >= 0)
							{
								axisVertical = Mathf.Lerp
								(
									axisVertical,
									-Mathf.Clamp
									(
										WeltadexUtils.map
										(
											posChange.z,
											posZMin, posZMax,
											0, 1
										), 0, 1
									),
									normalizedMoveSensitivity
								);
							}
							else
							{
								axisVertical = Mathf.Lerp
								(
									axisVertical,
									-Mathf.Clamp
									(
										WeltadexUtils.map
										(
											posChange.z,
											-posZMax, -posZMin,
											-1, 0
										), -1, 0
									),
									normalizedMoveSensitivity
								);
							}
							// gesture
							Leap.Vector dirChange = direction - initialLeftHandDirection;
							// Pitch-up uses the change in direction y since calibration; higher
							// sensitivity lowers this threshold and the move-up distance.
							float pitchUpThreshold = WeltadexUtils.map
							(
								normalizedSensitivity, 0, 1, 0.6f, 0.4f
							);
							float moveUpThreshold = WeltadexUtils.map
							(
								normalizedSensitivity, 0, 1, 100, 60
							);
							// A detection sets the flag and starts the cooldown; while the
							// cooldown runs, the else branch counts it down instead.
							if
							(
								gestureLeftHandPitchUpAvailableIn <= 0
								&&
								dirChange.y >= pitchUpThreshold
							)
							{
								gestureLeftHandPitchUp = true;
								gestureLeftHandPitchUpAvailableIn = gestureLeftHandPitchUpAvailableInTime;
								WeltadexTouchless.debugLog
								(
									"LeftHandPitchUp gesture detected."
								);
							}
							else
							{
								// Uses Time.deltaTime while the calibration countdown uses
								// WeltadexGameMenu.deltaTime.
								if (gestureLeftHandPitchUpAvailableIn > 0)
									gestureLeftHandPitchUpAvailableIn -= Time.deltaTime;
							}
							// Move-up is refused in any frame whose direction change already
							// reaches the pitch-up threshold, so tilting the hand, which may also
							// raise the palm, is not counted as a move-up.
							if
							(
								gestureLeftHandMoveUpAvailableIn <= 0
								&&
								dirChange.y < pitchUpThreshold
								&&
								posChange.y >= moveUpThreshold
							)
							{
								gestureLeftHandMoveUp = true;
								gestureLeftHandMoveUpAvailableIn = gestureLeftHandMoveUpAvailableInTime;
								WeltadexTouchless.debugLog
								(
									"LeftHandMoveUp gesture detected."
								);
							}
							else
							{
								if (gestureLeftHandMoveUpAvailableIn > 0)
									gestureLeftHandMoveUpAvailableIn -= Time.deltaTime;
							}
							break;
					}
					// Returning here skips the reset below; reaching the reset means the left hand
					// was lost or never qualified, or is not used.
					return;
				}
			}
		}
		// not using or lost leftHand
		leftHand = Leap.Hand.Invalid;
		// Resetting the state makes the next qualifying hand start a fresh calibration from None.
		leftHandCalibrationState = LeftHandCalibrationState.None;
		initialLeftHandPosition = Leap.Vector.Zero;
		initialLeftHandDirection = Leap.Vector.Zero;
		axisHorizontal = 0;
		axisVertical = 0;
		// Alpha is 0 only while the label is fully hidden, so the fade-in to 0.75 and the pause
		// start once when the hand is lost, not on every frame it stays lost.
		if (WeltadexGame.controller && WeltadexTouchless.calibratedOnce)
		{
			if (WeltadexGame.generalInterface.hud.leapCalibrating.color.a == 0)
			{
				TweenAlpha.Begin
				(
					WeltadexGame.generalInterface.hud.leapCalibrating.gameObject,
					0.5f, 0.75f
				);
				WeltadexGame.pauseOverTime(true, 0.5f);
			}
		}
	}

	public virtual void processGestures()
	{
		if (useGestures)
		{
			Leap.GestureList currentGestures = currentFrame.Gestures();
			foreach (Leap.Gesture gesture in currentGestures)
			{
				// && binds tighter than ||, so a gesture passes when exactly one hand is present,
				// or when its first hand is the rightmost hand and is not the tracked left hand.
				if
				(
					gesture.IsValid && 
					(
						currentFrame.Hands.Count == 1
						||
						gesture.Hands[0].Id == currentFrame.Hands.Rightmost.Id
						&&
						gesture.Hands[0].Id != leftHand.Id
					)
				)
				{
					// Leap reports one gesture id over several frames while it progresses, so an
					// existing wrapper gets the newer gesture rather than a duplicate being added.
					WeltadexTouchlessGesture touchlessGesture = getGesture(gesture.Id);
					if (!touchlessGesture)
					{
						gestures.push(WeltadexTouchlessGesture.create(gesture));
					}
					else
					{
						touchlessGesture.gesture = gesture;
					}
				}
			}
			// processing gestures
			Array gesturesForRemove = new Array();
			// A complete gesture is checked exactly once, in the frame its wrapper's frameId names
			// while processed is false; in any later frame frameId is smaller than the frame id
			// and it is queued for removal, while incomplete gestures stay.
			foreach (WeltadexTouchlessGesture touchlessGesture in gestures)
			{
				if (touchlessGesture.complete == true)
				{
					if (touchlessGesture.frameId == currentFrame.Id && touchlessGesture.processed == false)
					{
						checkForGesture(touchlessGesture);
						touchlessGesture.processed = true;
					}
					else if (touchlessGesture.frameId < currentFrame.Id)
					{
						gesturesForRemove.push(touchlessGesture);
					}
				}
			}
			// removing not-usable gestures
			foreach (WeltadexTouchlessGesture gestureForRemove in gesturesForRemove)
			{
				gestures.Remove(gestureForRemove);
			}
		}
	}

	/// <summary>
	/// Linear search returning the first wrapper with the id, or null when none matches.
	/// </summary>
	public virtual WeltadexTouchlessGesture getGesture(int id)
	{
		WeltadexTouchlessGesture result = null;
		foreach (WeltadexTouchlessGesture touchlessGesture in gestures)
		{
			if (touchlessGesture.id == id)
			{
				result = touchlessGesture;
				break;
			}
		}
		return result;
	}

	public virtual void checkForGesture(WeltadexTouchlessGesture gesture)
	{
		bool foundGesture = false;
		switch (gesture.type)
		{
			case Leap.Gesture.GestureType.TYPE_SWIPE:
				// Diagonal is tried before horizontal and vertical, and the first match wins, so
				// one swipe sets at most one line flag.
				if (checkGestureAngleAndMagnitude(gesture.swipeDelta, TouchlessGestures.DiagonalLine))
				{
					gestureDiagonalLine = true;
					foundGesture = true;
					WeltadexTouchless.debugLog
					(
						"DiagonalLine gesture detected."
					);
				}
				else if (checkGestureAngleAndMagnitude(gesture.swipeDelta, TouchlessGestures.HorizontalLine))
				{
					gestureHorizontalLine = true;
					foundGesture = true;
					WeltadexTouchless.debugLog
					(
						"HorizontalLine gesture detected."
					);
				}
				else if (checkGestureAngleAndMagnitude(gesture.swipeDelta, TouchlessGestures.VerticalLine))
				{
					gestureVerticalLine = true;
					foundGesture = true;
					WeltadexTouchless.debugLog
					(
						"VerticalLine gesture detected."
					);
				}
				break;
			case Leap.Gesture.GestureType.TYPE_CIRCLE:
				// progress is compared with a minimum from the gesture properties; a circle below
				// it sets no flag and spawns no effect.
				if (gesture.progress >= gestureProperties.circleProgressMin)
				{
					gestureCircle = true;
					foundGesture = true;
					WeltadexTouchless.debugLog
					(
						"Circle gesture detected."
					);
				}
				break;
		}
		// Only a recognized gesture gets an effect; a swipe that matches no line spawns nothing.
		if (foundGesture)
			gestureEffects.push(createTouchlessEffect(gesture));
	}

	/// <summary>
	/// Vector2.Angle is unsigned (0..180), so testing the delta and its negation accepts both
	/// directions along the template line; the swipe must also be at least as long as the template
	/// vector.
	/// </summary>
	public virtual bool checkGestureAngleAndMagnitude(Vector2 swipDelta, TouchlessGestures gestureType)
	{
		bool result = false;
		float angle;
		float angle2;
		float angle3;
		float angle4;
		switch (gestureType)
		{
			case TouchlessGestures.HorizontalLine:
				// With a template (100, 0) and a threshold of 20, a swipe of (-120, 10) passes:
				// its negation is about 4.8 degrees off the template and its length of about 120.4
				// reaches 100.
				angle = Vector2.Angle(swipDelta, gestureProperties.horizontalLine);
				angle2 = Vector2.Angle(-swipDelta, gestureProperties.horizontalLine);
				if
				(
					(angle <= gestureProperties.gestureAngleThreshold || angle2 <= gestureProperties.gestureAngleThreshold)
					&&
					swipDelta.magnitude >= gestureProperties.horizontalLine.magnitude
				)
					result = true;
				break;
			case TouchlessGestures.VerticalLine:
				angle = Vector2.Angle(swipDelta, gestureProperties.verticalLine);
				angle2 = Vector2.Angle(-swipDelta, gestureProperties.verticalLine);
				if
				(
					(angle <= gestureProperties.gestureAngleThreshold || angle2 <= gestureProperties.gestureAngleThreshold)
					&&
					swipDelta.magnitude >= gestureProperties.verticalLine.magnitude
				)
					result = true;
				break;
			case TouchlessGestures.DiagonalLine:
				angle = Vector2.Angle(swipDelta, gestureProperties.diagonalLine);
				angle2 = Vector2.Angle(-swipDelta, gestureProperties.diagonalLine);
				// Mirroring x and mirroring y are negations of each other, so with the two plain
				// tests all four diagonal directions match the one template.
				angle3 = Vector2.Angle(Vector2.Scale(swipDelta, new Vector2(-1, 1)), gestureProperties.diagonalLine);
				angle4 = Vector2.Angle(Vector2.Scale(swipDelta, new Vector2(1, -1)), gestureProperties.diagonalLine);
				if
				(
					(angle <= gestureProperties.gestureAngleThreshold || angle2 <= gestureProperties.gestureAngleThreshold
					|| angle3 <= gestureProperties.gestureAngleThreshold || angle4 <= gestureProperties.gestureAngleThreshold)
					&&
					swipDelta.magnitude >= gestureProperties.diagonalLine.magnitude
				)
					result = true;
				break;
		}
		return result;
	}

	/// <summary>
	/// Each effect is updated before its lifetime is checked; expired effects are collected and
	/// removed after the loop so the list is not changed mid-iteration.
	/// </summary>
	public virtual void updateGestureEffects()
	{
		Array effectsForRemove = new Array();
		foreach (WeltadexTouchlessEffect effect in gestureEffects)
		{
			effect.update();
			if (effect.lifetime <= 0)
			{
				effectsForRemove.push(effect);
			}
		}
		foreach (WeltadexTouchlessEffect effectForRemove in effectsForRemove)
		{
			gestureEffects.Remove(effectForRemove);
		}
	}

	public virtual void processMenuTouchlessEffect()
	{
		// Counts only in the None state after a first calibration, so a lost hand opens the menu
		// after showMenuInTime, 8 s by default, of WeltadexGameMenu.deltaTime, and a hand that is
		// measuring or calibrated holds the countdown.
		if (leftHandCalibrationState == LeftHandCalibrationState.None && WeltadexTouchless.calibratedOnce)
		{
			if (showMenuIn <= 0)
			{
				resetShowMenuIn();
				WeltadexGameMenu.showMenu();
			}
			else
				showMenuIn -= WeltadexGameMenu.deltaTime;
		}
		if (useMenuTouchless)
		{
			// Leap's frontmost pointable is the finger or tool furthest toward the screen.
			frontmostPointable = currentFrame.Pointables.Frontmost;
			if (frontmostPointable.IsValid == true)
			{
				// A new frontmost finger replaces the pointer effect rather than moving the old
				// one, and a finger whose effect was removed gets a new one.
				if (frontmostPointableId != frontmostPointable.Id || !menuTouchlessEffect)
				{
					frontmostPointableId = frontmostPointable.Id;
					removeMenuTouchlessEffect();
					menuTouchlessEffect = createTouchlessEffect(frontmostPointable);
				}
				// The current pointable is handed to the effect every frame, so an existing effect
				// keeps tracking the same finger.
				if (menuTouchlessEffect)
					menuTouchlessEffect.pointable = frontmostPointable;
			}
			else
			{
				// removing touchless-effect since there is no pointable
				removeMenuTouchlessEffect();
			}
		}
		else
		{
			// removing touchless-effect since pointables are disabled
			removeMenuTouchlessEffect();
		}
	}

	/// <summary>
	/// Does nothing when there is no effect or its game object is gone; otherwise it destroys the
	/// effect with delay 0 and clears the reference so a later finger builds a new one.
	/// </summary>
	public virtual void removeMenuTouchlessEffect()
	{
		if (menuTouchlessEffect && menuTouchlessEffect.effect.gameObject)
		{
			menuTouchlessEffect.destroy(0);
			menuTouchlessEffect = null;
		}
	}

	/// <summary>
	/// Called when calibration starts and after the menu is shown, so each hand loss gets a full
	/// countdown.
	/// </summary>
	public virtual void resetShowMenuIn()
	{
		showMenuIn = showMenuInTime;
	}

	/// <summary>
	/// Needs setStaticVars to have run first, since the prefabs and dynamicPanel are read from
	/// static fields.
	/// </summary>
	public static WeltadexTouchlessEffect createTouchlessEffect(Leap.Pointable pointable)
	{
		Color color = Color.grey;
		float size = 200f;
		ParticleSystem effect = (ParticleSystem)UnityEngine.Object.Instantiate
		(
			touchlessEffectPrefab,
			Vector3.zero,
			Quaternion.identity
		);
		// Parenting and then zeroing localPosition centres the particles and the ring on
		// dynamicPanel, whatever world position Instantiate used.
		effect.transform.parent = dynamicPanel;
		effect.transform.localPosition = Vector3.zero;
		effect.transform.localScale = new Vector3(15, 15, 15);
		effect.Play();
		UISprite ring = (UISprite)UnityEngine.Object.Instantiate
		(
			touchlessEffectRingPrefab,
			Vector3.zero,
			Quaternion.identity
		);
		ring.transform.parent = dynamicPanel;
		ring.transform.localPosition = Vector3.zero;
		return WeltadexTouchlessEffect.createWithRing(effect, ring, pointable, color, size);
	}

	public static WeltadexTouchlessEffect createTouchlessEffect(WeltadexTouchlessGesture gesture)
	{
		ParticleSystem effectPrefab = touchlessGestureEffectWeltadexPrefab;
		// The effect follows the current character; without a WeltadexGame controller it stays the
		// Weltadex one.
		if (WeltadexGame.controller && WeltadexGame.currentChar == Chars.Ezzil)
			effectPrefab = touchlessGestureEffectEzzilPrefab;
		ParticleSystem effect = (ParticleSystem)UnityEngine.Object.Instantiate
		(
			effectPrefab,
			Vector3.zero,
			Quaternion.identity
		);
		Vector3 position = new Vector3();
		Vector3 scale = new Vector3();
		// Only swipe and circle reach this method, since checkForGesture spawns effects only for
		// those; any other type would keep a zero position and zero scale.
		switch (gesture.type)
		{
			case Leap.Gesture.GestureType.TYPE_SWIPE:
				position = gesture.startPosition;
				scale = new Vector3(5, 5, 5);
				break;
			case Leap.Gesture.GestureType.TYPE_CIRCLE:
				position = gesture.centerPosition;
				// Larger circles give bigger effects: radius 0 to 50 is the input range given to
				// map for both the transform scale and the particle start size.
				float scalar = WeltadexUtils.map(gesture.radius, 0, 50, 10, 80);
				scale = new Vector3(scalar, scalar, scalar);
				effect.startSize = WeltadexUtils.map(gesture.radius, 0, 50, 0.35f, 1.5f);
				break;
		}
		effect.transform.parent = dynamicPanel;
		effect.transform.localPosition = position;
		effect.transform.localScale = scale;
		effect.Play();
		return WeltadexTouchlessEffect.createGestureEffect(effect, gesture);
	}

	/// <summary>
	/// Reading does not clear a flag; callers consume a gesture with ResetGesture, and an unlisted
	/// value returns false.
	/// </summary>
	public static bool GetGesture(TouchlessGestures gesture)
	{
		bool result = false;
		switch (gesture)
		{
			case TouchlessGestures.HorizontalLine:
				result = gestureHorizontalLine;
				break;
			case TouchlessGestures.VerticalLine:
				result = gestureVerticalLine;
				break;
			case TouchlessGestures.DiagonalLine:
				result = gestureDiagonalLine;
				break;
			case TouchlessGestures.Circle:
				result = gestureCircle;
				break;
			case TouchlessGestures.LeftHandPitchUp:
				result = gestureLeftHandPitchUp;
				break;
			case TouchlessGestures.LeftHandMoveUp:
				result = gestureLeftHandMoveUp;
				break;
		}
		return result;
	}

	public static void ResetGesture(TouchlessGestures gesture)
	{
		switch (gesture)
		{
			case TouchlessGestures.HorizontalLine:
				gestureHorizontalLine = false;
				break;
			case TouchlessGestures.VerticalLine:
				gestureVerticalLine = false;
				break;
			case TouchlessGestures.DiagonalLine:
				gestureDiagonalLine = false;
				break;
			case TouchlessGestures.Circle:
				gestureCircle = false;
				break;
			case TouchlessGestures.LeftHandPitchUp:
				gestureLeftHandPitchUp = false;
				break;
			case TouchlessGestures.LeftHandMoveUp:
				gestureLeftHandMoveUp = false;
				break;
		}
	}

	/// <summary>
	/// Names are matched case-sensitively and any other string returns 0; results stay within -1..1
	/// because every target is clamped and Lerp only moves between in-range values.
	/// </summary>
	public static float GetAxis(string axis)
	{
		float result = 0;
		switch (axis)
		{
			case "Horizontal":
				result = axisHorizontal;
				break;
			case "Vertical":
				result = axisVertical;
				break;
		}
		return result;
	}

	public WeltadexTouchlessActionBoard()
	{
	}
}
