/*
 * Drives a player object that carries two switchable characters, weltadex and ezzil, sharing one
 * CharacterController. Each frame it reads movement and action input for the active input mode
 * (axes and buttons, Leap gestures or touch controls) and turns it into camera-relative movement.
 * Actions are held in WeltadexPlayerAction objects: checkForActionInputs flags them only while
 * performsAction reports the character idle, performActions starts them and reacts to named
 * Animator states, and the actionComplete states clear the parameters again. Every parameter write
 * passes through setParameterVar, which can forward the change to a coop partner over
 * WeltadexGameSocket; in Slave coop mode audio, horizontal movement and rotation are skipped
 * locally.
 */
using UnityEngine;
using System.Collections.Generic;
using RAIN.Ontology;

/// <summary>
/// CharacterController is required because IsGrounded, Move and the per-character collider shape in
/// Start and switchChars all read or write it.
/// </summary>
[System.Serializable]
[RequireComponent(typeof(CharacterController))]
public class WeltadexThirdPersonController : MonoBehaviour {
	/// <summary>
	/// Static handle to the controller; Awake assigns it, so if several instances exist the one
	/// that woke last is the one reached.
	/// </summary>
	[System.NonSerialized]
	public static WeltadexThirdPersonController controller;
	
	/// <summary>
	/// Static auto-aim settings below are copied from the instance fields with a leading underscore
	/// in Awake, so other classes can read them without a reference; edits made in the inspector
	/// after Awake do not reach the statics.
	/// </summary>
	[System.NonSerialized]
	public static bool autoAim;
	/// <summary>
	/// Best target inside the narrow far cone (angle and distance), recomputed each frame by
	/// applyAutoAim; performSpell aims the projectile at it.
	/// </summary>
	[System.NonSerialized]
	public static WeltadexEnemy autoAimEnemyFar;
	/// <summary>
	/// Best target inside the wide close cone; applyAutoAim steers moveDirection towards this
	/// enemy.
	/// </summary>
	[System.NonSerialized]
	public static WeltadexEnemy autoAimEnemyClose;
	[System.NonSerialized]
	public static float autoAimAngleThresholdFar;
	public float _autoAimAngleThresholdFar = 12;
	[System.NonSerialized]
	public static float autoAimDistanceFar;
	public float _autoAimDistanceFar = 25;
	[System.NonSerialized]
	public static float autoAimAngleThresholdClose;
	public float _autoAimAngleThresholdClose = 60;
	[System.NonSerialized]
	public static float autoAimDistanceClose;
	public float _autoAimDistanceClose = 7;
	[System.NonSerialized]
	public static float autoAimTurnSpeed;
	public float _autoAimTurnSpeed = 7;

	/// <summary>
	/// Per-character data: animator object, collider shape, speeds, sounds, damage ranges and
	/// effect prefabs are all read from these two depending on WeltadexGame.currentChar.
	/// </summary>
	public LizzEzzilProperties weltadex;
	public LizzEzzilProperties ezzil;
	public CharAudioSources audioSources;
	/// <summary>
	/// Sensor whose focusOfAttention aspects are checked every frame in Update for collectable
	/// items.
	/// </summary>
	public RAIN.Sensors.BoxSensor itemSensor;

	public float inAirControlAcceleration = 3.0f;
	public float gravity = 25.0f;
	/// <summary>
	/// Used as the Lerp factor per second for moveSpeed; at 30 and 60 fps moveSpeed closes half the
	/// gap to the target speed each frame.
	/// </summary>
	public float speedSmoothing = 30.0f;
	/// <summary>
	/// Degrees per second that moveDirection may turn while grounded; rotateSpeedLeap is the slower
	/// rate used in the Leap input mode near standstill.
	/// </summary>
	public float rotateSpeed = 750.0f;
	public float rotateSpeedLeap = 250.0f;

	private CharacterController charController;
	private Animator currentAnimator;
	private Animator weltadexAnimator;
	private Animator ezzilAnimator;
	private YoyoBoxSensor attackHitSensor;
	private YoyoBoxSensor comboHitSensor;
	private YoyoBoxSensor specialAttackHitSensor;
	/// <summary>
	/// Three-step hit state for the running attack: None until a sensor is triggered, Started while
	/// it searches, Completed once damage was applied; it returns to None only in the two reset
	/// methods.
	/// </summary>
	private EnemyHitDetectionStates enemyHitDetection = EnemyHitDetectionStates.None;

	/// <summary>
	/// Animator layer states cached at the start of Update from layers 0, 1 and 2; the action, jump
	/// and gravity logic later in the frame compares them by state name.
	/// </summary>
	private AnimatorStateInfo layerDefaultState;
	private AnimatorStateInfo layerUpperBodyState;
	private AnimatorStateInfo layerFullState;

	/// <summary>
	/// Input axes for the active character; getMovementInputs fills them and coop code may also
	/// depend on them, which is why they are internal.
	/// </summary>
	internal float inputHor;
	internal float inputVer;
	/// <summary>
	/// Counts up while grounded and resets to zero when the character starts or stops moving or
	/// while jumping; exposed through GetLockCameraTimer.
	/// </summary>
	private float lockCameraTimer = 0.0f;

	/// <summary>
	/// Unit facing direction on the ground plane; movement, rotation and auto-aim angles are all
	/// based on it.
	/// </summary>
	private Vector3 moveDirection = Vector3.zero;
	private float verticalSpeed;
	private float moveSpeed;
	private bool movingBack;
	private bool isMoving;
	/// <summary>
	/// After DidJump, ApplyJumping ignores the jump flag for this many seconds.
	/// </summary>
	private float jumpRepeatTime = 0.05f;
	private float jumpTimeout = 0.15f;
	/// <summary>
	/// IsGroundedWithTimeout keeps reporting grounded for this long after the last grounded frame.
	/// </summary>
	private float groundedTimeout = 0.25f;
	private bool jumping = false;
	private bool jumpingReachedApex = false;
	/// <summary>
	/// jumpTimeout, lastJumpButtonTime and lastJumpStartHeight are written here or in DidJump but
	/// read nowhere in this class.
	/// </summary>
	private float lastJumpButtonTime = -10.0f;
	private float lastJumpTime = -1.0f;
	private float lastJumpStartHeight;
	private Vector3 inAirVelocity = Vector3.zero;
	private float lastGroundedTime;
	private CollisionFlags collisionFlags;
	internal float playerSpeed;
	/// <summary>
	/// Last up to three attack numbers in order, used by checkForCombo to match combo1.
	/// </summary>
	internal UnityScript.Lang.Array playerAttackHistory = new UnityScript.Lang.Array();
	internal float playerLastAttackTime = -10;
	/// <summary>
	/// All eight actions; timeOutActions walks this list every frame.
	/// </summary>
	internal UnityScript.Lang.Array playerActions;
	internal WeltadexPlayerAction playerAttack;
	internal WeltadexPlayerAction playerCombo;
	internal WeltadexPlayerAction playerSpecialAttack;
	internal WeltadexPlayerAction playerSpell;
	internal WeltadexPlayerAction playerSwitch;
	internal WeltadexPlayerAction playerJump;
	internal WeltadexPlayerAction playerDamage;
	internal WeltadexPlayerAction playerDeath;
	
	/// <summary>
	/// Seconds allowed between the previous attack and the final one of a combo sequence.
	/// </summary>
	private float comboMaxTime = 2;
	/// <summary>
	/// Attack numbers joined with commas; checkForCombo compares the joined history against this
	/// text.
	/// </summary>
	private string combo1 = "3,1,2";
	
	/// <summary>
	/// Runs before Start, so the statics and action objects exist before any other component's
	/// Start could read them.
	/// </summary>
	void Awake() {
		controller = this;
		
		// A stored autoAim preference overrides the default only when non-empty;
		// System.Convert.ToBoolean accepts "True" or "False" in any letter case.
		if(!string.IsNullOrEmpty(PlayerPrefs.GetString("autoAim"))) autoAim = System.Convert.ToBoolean(PlayerPrefs.GetString("autoAim"));
		autoAimAngleThresholdFar = _autoAimAngleThresholdFar;
		autoAimDistanceFar = _autoAimDistanceFar;
		autoAimAngleThresholdClose = _autoAimAngleThresholdClose;
		autoAimDistanceClose = _autoAimDistanceClose;
		autoAimTurnSpeed = _autoAimTurnSpeed;

		// The second argument of each action is a per-action time value; playerDeath gets -1, and
		// timeOutActions never counts down or stops an action whose timeOutIn is negative.
		playerAttack = new WeltadexPlayerAction("playerAttack", 0.75f);
		playerCombo = new WeltadexPlayerAction("playerCombo", 1.25f);
		playerSpecialAttack = new WeltadexPlayerAction("playerSpecialAttack", 1f);
		playerSpell = new WeltadexPlayerAction("playerSpell", 1f);
		playerSwitch = new WeltadexPlayerAction("playerSwitch", 0.75f);
		playerJump = new WeltadexPlayerAction("playerJump", 1f);
		playerDamage = new WeltadexPlayerAction("playerDamage", 0.75f);
		playerDeath = new WeltadexPlayerAction("playerDeath", -1);
		playerActions = new UnityScript.Lang.Array(new object[] {playerAttack, playerCombo, playerSpecialAttack, playerSpell, playerSwitch, playerJump, playerDamage, playerDeath});

		// Starts facing the object's own forward so Quaternion.LookRotation in Update never
		// receives a zero vector.
		moveDirection = transform.TransformDirection(Vector3.forward);
	}
	
	void Start () {
		charController = (CharacterController)GetComponent(typeof(CharacterController));
		// The three hit sensors are found by child name; a missing child makes transform.Find
		// return null and the GetComponent call throw.
		attackHitSensor = (YoyoBoxSensor)transform.Find("attackHitSensor").GetComponent(typeof(YoyoBoxSensor));
		comboHitSensor = (YoyoBoxSensor)transform.Find("comboHitSensor").GetComponent(typeof(YoyoBoxSensor));
		specialAttackHitSensor = (YoyoBoxSensor)transform.Find("specialAttackHitSensor").GetComponent(typeof(YoyoBoxSensor));

		weltadexAnimator = (Animator)weltadex.gameObj.GetComponent(typeof(Animator));
		// All three layers (default, upper body, full) are given full weight on both animators so
		// that states on any layer can drive the character.
		weltadexAnimator.SetLayerWeight(0, 1);
		weltadexAnimator.SetLayerWeight(1, 1);
		weltadexAnimator.SetLayerWeight(2, 1);
		ezzilAnimator = (Animator)ezzil.gameObj.GetComponent(typeof(Animator));
		ezzilAnimator.SetLayerWeight(0, 1);
		ezzilAnimator.SetLayerWeight(1, 1);
		ezzilAnimator.SetLayerWeight(2, 1);

		// Collider centre height, radius and height are taken from the starting character, its
		// animator becomes current and the other model is hidden; switchChars repeats the same
		// steps when the characters swap.
		if(WeltadexGame.currentChar == Chars.Weltadex) {
			Vector3 charControllerCenter = charController.center;
			charControllerCenter.y = weltadex.centerY;
			charController.center = charControllerCenter;
			charController.radius = weltadex.radius;
			charController.height = weltadex.height;
			currentAnimator = weltadexAnimator;
			WeltadexUtils.hideGameObject(ezzil.gameObj);
		}
		else {
			Vector3 charControllerCenter = charController.center;
			charControllerCenter.y = ezzil.centerY;
			charController.center = charControllerCenter;
			charController.radius = ezzil.radius;
			charController.height = ezzil.height;
			currentAnimator = ezzilAnimator;
			WeltadexUtils.hideGameObject(weltadex.gameObj);
		}
	}
	
	/// <summary>
	/// Per-frame pipeline whose order matters: layer states are read first because every later step
	/// compares against them, movement and gravity are computed before Move, and landing is
	/// detected after Move updates isGrounded.
	/// </summary>
	void Update () {
		if(currentAnimator) {
			layerDefaultState = currentAnimator.GetCurrentAnimatorStateInfo(0);
			layerUpperBodyState = currentAnimator.GetCurrentAnimatorStateInfo(1);
			layerFullState = currentAnimator.GetCurrentAnimatorStateInfo(2);
			// Pushing moveSpeed through setParameter also stores it as playerSpeed and may send it
			// to the coop partner.
			setParameter("playerSpeed", moveSpeed);
			// playerStep is read from the animator; on each frame it is above 0.8 while grounded,
			// a random step clip of the current character is started on the movement source.
			if(IsGrounded() && currentAnimator.GetFloat("playerStep") > 0.8f && WeltadexGame.currentChar == Chars.Weltadex) playAudioClip(weltadex.sounds.steps[Random.Range(0, weltadex.sounds.steps.Length)], audioSources.movement);
			if(IsGrounded() && currentAnimator.GetFloat("playerStep") > 0.8f && WeltadexGame.currentChar == Chars.Ezzil) playAudioClip(ezzil.sounds.steps[Random.Range(0, ezzil.sounds.steps.Length)], audioSources.movement);
		}

		// The Slave side receives its direction from the partner, so it does not steer by
		// auto-aim.
		if(autoAim && WeltadexGame.coopMode != CoopModes.Slave) applyAutoAim();
		
		// A dead character keeps its last direction and speed.
		if(!playerDeath.boolParameter) UpdateSmoothedMovementDirection();
		ApplyGravity();
		ApplyJumping();

		// Reduces to: no coop, or the local player controls the current character; only then are
		// action inputs read.
		if(WeltadexGame.coopMode == CoopModes.None || (WeltadexGame.coopMode != CoopModes.None && WeltadexGame.currentChar == WeltadexGame.coopChar)) checkForActionInputs();
		performActions();

		float charSpeed;
		if(WeltadexGame.currentChar == Chars.Weltadex) charSpeed = weltadex.charSpeed; else charSpeed = ezzil.charSpeed;
		// Horizontal velocity is direction times smoothed speed (0 to 1) times the character
		// speed, plus vertical speed and air drift. Example: moveSpeed 0.5 and charSpeed 6 give 3
		// units per second forward.
		Vector3 finalMoveDirection = moveDirection * moveSpeed * charSpeed + new Vector3(0, verticalSpeed, 0) + inAirVelocity;
		finalMoveDirection *= Time.deltaTime;
		// The else belongs to the inner condition: when alive, the Master or non-coop side applies
		// the full motion, while a Slave applies only vertical speed and air drift; a dead
		// character is not moved at all.
		if(!playerDeath.boolParameter) if(WeltadexGame.coopMode != CoopModes.Slave) collisionFlags = charController.Move(finalMoveDirection);
		else {
			Vector3 finalMoveDirectionSlave = new Vector3(0, verticalSpeed, 0) + inAirVelocity;
			finalMoveDirectionSlave *= Time.deltaTime;
			collisionFlags = charController.Move(finalMoveDirectionSlave);
		}
		
		// On the ground the character faces moveDirection; in the air it faces its horizontal
		// motion, but only if that motion exceeds a squared length of 0.001 per frame, which keeps
		// LookRotation away from near-zero vectors.
		if (IsGrounded() && WeltadexGame.coopMode != CoopModes.Slave) transform.rotation = Quaternion.LookRotation(moveDirection); else if(WeltadexGame.coopMode != CoopModes.Slave) {
			Vector3 xzMove = finalMoveDirection;
			xzMove.y = 0;
			if(xzMove.sqrMagnitude > 0.001f) transform.rotation = Quaternion.LookRotation(xzMove);
		}

		// Landing clears air drift and the jumping flag; DidLand is sent only for a jump that
		// DidJump had started.
		if (IsGrounded()) {
			lastGroundedTime = Time.time;
			inAirVelocity = Vector3.zero;
			if (jumping) {
				jumping = false;
				SendMessage("DidLand", SendMessageOptions.DontRequireReceiver);
			}
		}

		// Each aspect name in the item sensor's focus is passed to checkForCollectableItems.
		itemSensor.focusOfAttention.ForEach(checkForCollectableItems);
	}
	
	/// <summary>
	/// Picks the enemy with the smallest angle inside each cone. Example with defaults: an enemy
	/// 30° off and 5 units away fits the close cone (60°, 7) but not the far one (12°, 25). Dead
	/// enemies and those without a transform are skipped.
	/// </summary>
	public void applyAutoAim() {
		autoAimEnemyClose = null;
		autoAimEnemyFar = null;
		foreach(WeltadexEnemy enemy in WeltadexGame.enemies) {
			if(!enemy.dead && enemy.transform) {
				float angle = Vector3.Angle(moveDirection, enemy.transform.position - transform.position);
				float distance = Vector3.Distance(transform.position, enemy.transform.position);
				// Each enemy's angleToPlayer is written only when it becomes the current best, so
				// the comparison uses the stored angle of the current best enemy.
				if(angle <= autoAimAngleThresholdClose && distance <= autoAimDistanceClose && (!autoAimEnemyClose || autoAimEnemyClose.angleToPlayer > angle)) {
					enemy.angleToPlayer = angle;
					autoAimEnemyClose = enemy;
				}
				if(angle <= autoAimAngleThresholdFar && distance <= autoAimDistanceFar && (!autoAimEnemyFar || autoAimEnemyFar.angleToPlayer > angle)) {
					enemy.angleToPlayer = angle;
					autoAimEnemyFar = enemy;
				}
			}
		}
		// Only the current close target keeps autoAimStarted; every other living enemy loses it.
		foreach(WeltadexEnemy enemy in WeltadexGame.enemies) {
			if(!enemy.dead && enemy.transform && enemy != autoAimEnemyClose) enemy.autoAimStarted = false;
		}
		// Operator precedence makes this (close target and any input) or (close target already
		// started), so once steering has begun it continues without input as long as that enemy
		// stays the close pick.
		if(autoAimEnemyClose && (inputHor != 0 || inputVer != 0) || (autoAimEnemyClose && autoAimEnemyClose.autoAimStarted)) {
			autoAimEnemyClose.autoAimStarted = true;
			Vector3 moveVector = autoAimEnemyClose.transform.position - transform.position;
			moveVector.y = 0;
			// With a magnitude delta of 0 RotateTowards keeps the length and turns by at most
			// autoAimTurnSpeed times deltaTime radians: 7 rad/s at 60 fps is about 6.7° per frame.
			// In the Leap input mode the result is blended 80% into the current direction.
			Vector3 newDirection = Vector3.RotateTowards(moveDirection, moveVector, autoAimTurnSpeed * Time.deltaTime, 0);
			if(WeltadexGame.inputMode == InputModes.Leap) moveDirection = Vector3.Lerp(moveDirection, newDirection, 0.8f); else moveDirection = newDirection;
		}
	}

	/// <summary>
	/// Uses only the first object with the aspect; its parent must have a WeltadexLightOfDreams,
	/// and collect plus the current character's collect sound run only while that item is not yet
	/// collected.
	/// </summary>
	public void checkForCollectableItems(string aspectName) {
		if(itemSensor.GetObjectsWithAspect(aspectName).Count > 0 && (itemSensor.GetObjectsWithAspect(aspectName)[0].transform.parent.GetComponent(typeof(WeltadexLightOfDreams)) as WeltadexLightOfDreams).collected == false) {
			(itemSensor.GetObjectsWithAspect(aspectName)[0].transform.parent.GetComponent(typeof(WeltadexLightOfDreams)) as WeltadexLightOfDreams).collect();
			if(WeltadexGame.currentChar == Chars.Weltadex) playAudioClip(weltadex.sounds.collect, audioSources.effects);
			if(WeltadexGame.currentChar == Chars.Ezzil) playAudioClip(ezzil.sounds.collect, audioSources.effects);
		}
	}

	/// <summary>
	/// Every branch gates on performsAction, so a new action is only accepted when nothing is
	/// running; gestures and dials are reset once consumed so that a single gesture fires only one
	/// action.
	/// </summary>
	public void checkForActionInputs() {
		switch(WeltadexGame.inputMode) {
			case InputModes.Default:
				if(Input.GetButtonDown("Jump") && IsGrounded() && !performsAction()) setParameterVar("playerJump", true);
				if(Input.GetButtonDown("Switch") && !performsAction()) {
					setParameterVar("playerSwitch", true);
					// Switching while controlling the coop character also tells the game, with
					// Chars.None, that a coop switch is starting.
					if(WeltadexGame.coopMode != CoopModes.None && WeltadexGame.currentChar == WeltadexGame.coopChar) WeltadexGame.coopPlayerSwitchTo(Chars.None);
				}
				if(Input.GetButtonDown("Attack1") && !performsAction()) {
					// Each attack input also records the attack number in the combo history; if
					// checkForCombo matches, playerCombo becomes 1 in the same frame as
					// playerAttack.
					setParameterVar("playerAttack", 1);
					setParameterVar("playerCombo", checkForCombo(playerAttack.intParameter));
				}
				if(Input.GetButtonDown("Attack2") && !performsAction()) {
					setParameterVar("playerAttack", 2);
					setParameterVar("playerCombo", checkForCombo(playerAttack.intParameter));
				}
				if(Input.GetButtonDown("Attack3") && !performsAction()) {
					setParameterVar("playerAttack", 3);
					setParameterVar("playerCombo", checkForCombo(playerAttack.intParameter));
				}
				// The spell is available only to weltadex and the special attack only to ezzil,
				// and each only when its reloadable reports reloaded.
				if(Input.GetButtonDown("Spell1") && !performsAction() && WeltadexGame.currentChar == Chars.Weltadex && WeltadexGame.reloadables.weltadexSpell.reloaded) setParameterVar("playerSpell", 1);
				if(Input.GetButtonDown("SpecialAttack1") && !performsAction() && WeltadexGame.currentChar == Chars.Ezzil && WeltadexGame.reloadables.ezzilSpecialAttack.reloaded) setParameterVar("playerSpecialAttack", 1);
				break;
			case InputModes.Leap:
				if(WeltadexTouchlessActionBoard.GetGesture(TouchlessGestures.LeftHandMoveUp) && IsGrounded() && !performsAction()) {
					WeltadexTouchlessActionBoard.ResetGesture(TouchlessGestures.LeftHandMoveUp);
					setParameterVar("playerJump", true);
				}
				if(WeltadexTouchlessActionBoard.GetGesture(TouchlessGestures.LeftHandPitchUp) && !performsAction()) {
					WeltadexTouchlessActionBoard.ResetGesture(TouchlessGestures.LeftHandPitchUp);
					setParameterVar("playerSwitch", true);
					if(WeltadexGame.coopMode != CoopModes.None && WeltadexGame.currentChar == WeltadexGame.coopChar) WeltadexGame.coopPlayerSwitchTo(Chars.None);
				}
				if(WeltadexTouchlessActionBoard.GetGesture(TouchlessGestures.HorizontalLine) && !performsAction()) {
					WeltadexTouchlessActionBoard.ResetGesture(TouchlessGestures.HorizontalLine);
					setParameterVar("playerAttack", 1);
					setParameterVar("playerCombo", checkForCombo(playerAttack.intParameter));
				}
				if(WeltadexTouchlessActionBoard.GetGesture(TouchlessGestures.DiagonalLine) && !performsAction()) {
					WeltadexTouchlessActionBoard.ResetGesture(TouchlessGestures.DiagonalLine);
					setParameterVar("playerAttack", 2);
					setParameterVar("playerCombo", checkForCombo(playerAttack.intParameter));
				}
				if(WeltadexTouchlessActionBoard.GetGesture(TouchlessGestures.VerticalLine) && !performsAction()) {
					WeltadexTouchlessActionBoard.ResetGesture(TouchlessGestures.VerticalLine);
					setParameterVar("playerAttack", 3);
					setParameterVar("playerCombo", checkForCombo(playerAttack.intParameter));
				}
				// Gestures here are checked and reset per character; when a spell or special
				// attack is not reloaded, the gesture is consumed and nothing starts.
				if(WeltadexGame.currentChar == Chars.Weltadex && WeltadexTouchlessActionBoard.GetGesture(TouchlessGestures.Circle) && !performsAction()) {
					WeltadexTouchlessActionBoard.ResetGesture(TouchlessGestures.Circle);
					if(WeltadexGame.reloadables.weltadexSpell.reloaded) setParameterVar("playerSpell", 1);
				}
				if(WeltadexGame.currentChar == Chars.Ezzil && WeltadexTouchlessActionBoard.GetGesture(TouchlessGestures.Circle) && !performsAction()) {
					WeltadexTouchlessActionBoard.ResetGesture(TouchlessGestures.Circle);
					if(WeltadexGame.reloadables.ezzilSpecialAttack.reloaded) setParameterVar("playerSpecialAttack", 1);
				}
				break;
			case InputModes.Touches:
				// A tap on the left touchstick jumps, and the switch dial switches characters.
				if(WeltadexGame.generalInterface.hud.touchsticks.touchstickL.GetTapDown() && IsGrounded() && !performsAction()) setParameterVar("playerJump", true);
				if((WeltadexGame.generalInterface.hud.switchDial.GetComponent(typeof(WeltadexDial)) as WeltadexDial).GetDial("Switch") && !performsAction()) {
					(WeltadexGame.generalInterface.hud.switchDial.GetComponent(typeof(WeltadexDial)) as WeltadexDial).ResetDial("Switch");
					setParameterVar("playerSwitch", true);
					if(WeltadexGame.coopMode != CoopModes.None && WeltadexGame.currentChar == WeltadexGame.coopChar) WeltadexGame.coopPlayerSwitchTo(Chars.None);
				}
				if(WeltadexTouchActionBoard.GetGesture(TouchGestures.HorizontalLine) && !performsAction()) {
					WeltadexTouchActionBoard.ResetGesture(TouchGestures.HorizontalLine);
					setParameterVar("playerAttack", 1);
					setParameterVar("playerCombo", checkForCombo(playerAttack.intParameter));
				}
				if(WeltadexTouchActionBoard.GetGesture(TouchGestures.DiagonalLine) && !performsAction()) {
					WeltadexTouchActionBoard.ResetGesture(TouchGestures.DiagonalLine);
					setParameterVar("playerAttack", 2);
					setParameterVar("playerCombo", checkForCombo(playerAttack.intParameter));
				}
				if(WeltadexTouchActionBoard.GetGesture(TouchGestures.VerticalLine) && !performsAction()) {
					WeltadexTouchActionBoard.ResetGesture(TouchGestures.VerticalLine);
					setParameterVar("playerAttack", 3);
					setParameterVar("playerCombo", checkForCombo(playerAttack.intParameter));
				}
				// Either a double vertical line or a double tap triggers the character's spell or
				// special attack; when both are pending only the double tap is reset, leaving the
				// other for a later frame.
				if(WeltadexGame.currentChar == Chars.Weltadex) if((WeltadexTouchActionBoard.GetGesture(TouchGestures.DoubleVerticalLine) || WeltadexTouchActionBoard.GetGesture(TouchGestures.DoubleTap)) && !performsAction()) {
					if(WeltadexTouchActionBoard.GetGesture(TouchGestures.DoubleTap)) WeltadexTouchActionBoard.ResetGesture(TouchGestures.DoubleTap); else WeltadexTouchActionBoard.ResetGesture(TouchGestures.DoubleVerticalLine);
					if(WeltadexGame.reloadables.weltadexSpell.reloaded) setParameterVar("playerSpell", 1);
				}
				if(WeltadexGame.currentChar == Chars.Ezzil) if((WeltadexTouchActionBoard.GetGesture(TouchGestures.DoubleVerticalLine) || WeltadexTouchActionBoard.GetGesture(TouchGestures.DoubleTap)) && !performsAction()) {
					if(WeltadexTouchActionBoard.GetGesture(TouchGestures.DoubleTap)) WeltadexTouchActionBoard.ResetGesture(TouchGestures.DoubleTap); else WeltadexTouchActionBoard.ResetGesture(TouchGestures.DoubleVerticalLine);
					if(WeltadexGame.reloadables.ezzilSpecialAttack.reloaded) setParameterVar("playerSpecialAttack", 1);
				}
				break;
			default:
			break;
		}
	}

	/// <summary>
	/// Reports busy when any action is flagged, the character is airborne, or an animator layer is
	/// outside its rest state (upper body and full layers in noAction, default layer in idle1 or
	/// walkRunForward).
	/// </summary>
	public bool performsAction() {
		bool actionState = false;
		if(playerAttack.isSet || playerCombo.isSet || playerSpell.isSet || playerSpecialAttack.isSet || playerDamage.isSet || playerDeath.isSet || playerSwitch.isSet || playerJump.isSet || !IsGrounded() || !layerUpperBodyState.IsName("layerUpperBody.noAction") || !layerFullState.IsName("layerFull.noAction") || (!layerDefaultState.IsName("layerDefault.idle1") && !layerDefaultState.IsName("layerDefault.walkRunForward"))) actionState = true;
		return actionState;
	}
	
	/// <summary>
	/// Lets an action proceed while only itself is flagged; a combo counts as blocking only when no
	/// attack is flagged, matching the rule that an attack takes precedence over the combo in
	/// performActions.
	/// </summary>
	public bool performsActionOtherThan(string currentActionName) {
		bool actionState = false;
		if(playerAttack.isSet && currentActionName != "playerAttack") actionState = true;
		if(playerCombo.isSet && !playerAttack.isSet && currentActionName != "playerCombo") actionState = true;
		if(playerSpell.isSet && currentActionName != "playerSpell") actionState = true;
		if(playerSpecialAttack.isSet && currentActionName != "playerSpecialAttack") actionState = true;
		if(playerDamage.isSet && currentActionName != "playerDamage") actionState = true;
		if(playerDeath.isSet && currentActionName != "playerDeath") actionState = true;
		if(playerSwitch.isSet && currentActionName != "playerSwitch") actionState = true;
		if(playerJump.isSet && currentActionName != "playerJump") actionState = true;
		return actionState;
	}
	
	/// <summary>
	/// Appends the attack, keeps at most the last three, and matches the joined list against
	/// combo1. Example: 3 at t=10, 1 at t=11, 2 at t=12.5 gives "3,1,2" and 12.5 &lt;= 11 + 2, so
	/// it returns 1 and clears the history; the 2 at t=13.5 would return 0.
	/// </summary>
	public int checkForCombo(int attackNum) {
		int comboNum = 0;
		playerAttackHistory.push(attackNum);
		if(playerAttackHistory.length > 3) playerAttackHistory.shift();
		// Only the gap between the previous attack and this one is timed, not the span of the
		// whole sequence.
		if(playerAttackHistory.join(",") == combo1 && Time.time <= playerLastAttackTime + comboMaxTime) {
			comboNum = 1;
			playerAttackHistory.clear();
		}
		playerLastAttackTime = Time.time;
		return comboNum;
	}

	/// <summary>
	/// Runs every frame after input; the begin branches use performanceStarted so that sounds and
	/// animator parameters fire once, while animator state checks trigger the timed parts (spell
	/// release, special attack blasts, switch) and the final resets.
	/// </summary>
	public void performActions() {
		timeOutActions();
		
		if(playerAttack.isSet && !performsActionOtherThan("playerAttack")) {
			performAttack();
			detectEnemyHit(AttackTypes.Attack);
		}
		// A combo is only performed in a frame in which no attack is flagged, so the attack that
		// completed the combo plays out first.
		if(playerCombo.isSet && !playerAttack.isSet && !performsActionOtherThan("playerCombo")) {
			performCombo();
			detectEnemyHit(AttackTypes.Combo);
		}
		if(playerSpell.isSet && !performsActionOtherThan("playerSpell") && !playerSpell.performanceStarted) {
			setParameter("playerSpell", playerSpell.intParameter);
			playerSpell.performanceStarted = true;
		}
		// The projectile is launched when the animator reaches the spell's in-between state;
		// performSpell sets the spell back to 0 afterwards.
		if(layerDefaultState.IsName("layerDefault.spell1InBetween") || layerUpperBodyState.IsName("layerUpperBody.spell1InBetween")) if(playerSpell.isSet) performSpell();
		if(playerSpecialAttack.isSet && !performsActionOtherThan("playerSpecialAttack") && !playerSpecialAttack.performanceStarted) setParameter("playerSpecialAttack", playerSpecialAttack.intParameter);
		// In the special attack's start state, weapon trails turn on once and hit detection
		// starts; hits are applied again when the in-between state is reached.
		if(layerDefaultState.IsName("layerDefault.specialAttack1Start") || layerUpperBodyState.IsName("layerUpperBody.specialAttack1Start")) {
			if(!playerSpecialAttack.performanceStarted) {
				activateWeaponTrails(true);
				playerSpecialAttack.performanceStarted = true;
			}
			detectEnemyHit(AttackTypes.SpecialAttack);
		}
		if(layerDefaultState.IsName("layerDefault.specialAttack1InBetween") || layerUpperBodyState.IsName("layerUpperBody.specialAttack1InBetween")) if(playerSpecialAttack.isSet) {
			detectEnemyHit(AttackTypes.SpecialAttack);
			performSpecialAttack();
		}
		if(playerDamage.isSet && !performsActionOtherThan("playerDamage")) performDamage();
		if(playerDeath.isSet && !performsActionOtherThan("playerDeath")) performDeath();
		// The switch parameter goes to both animators so that the outgoing and incoming models
		// both play the transition.
		if(playerSwitch.isSet && !performsActionOtherThan("playerSwitch")) {
			setParameter("playerSwitch", playerSwitch.boolParameter, weltadexAnimator);
			setParameter("playerSwitch", playerSwitch.boolParameter, ezzilAnimator);
			playSwitchEffect();
		}
		// The actual swap waits for the full layer's switchInBetween state.
		if(layerFullState.IsName("layerFull.switchInBetween")) switchChars();
		// actionComplete states end the actions: default or upper-body layers reset single
		// actions, and the full layer resets combo and switch.
		if(layerDefaultState.IsName("layerDefault.actionComplete") || layerUpperBodyState.IsName("layerUpperBody.actionComplete")) resetDefaultUpperBodyParameters();
		if(layerFullState.IsName("layerFull.actionComplete")) resetFullParameters();
	}

	/// <summary>
	/// An action that has timeOut set loses deltaTime from timeOutIn each frame, clamped to 0 to
	/// 100; on a later frame, once it reads exactly 0, stop(true) is called, and again on each
	/// frame it stays there.
	/// </summary>
	public void timeOutActions() {
		foreach(WeltadexPlayerAction action in playerActions) {
			if(action.timeOutIn > 0 && action.timeOut) {
				action.timeOutIn = Mathf.Clamp(action.timeOutIn - Time.deltaTime, 0, 100);
			}
			else if(action.timeOutIn == 0 && action.timeOut) {
				action.stop(true);
			}
		}
	}

	/// <summary>
	/// Clears the animator and fields for attack, spell, special attack, damage and jump, and
	/// re-arms hit detection and performanceStarted so the next action can begin.
	/// </summary>
	public void resetDefaultUpperBodyParameters() {
		activateWeaponTrails(false);
		enemyHitDetection = EnemyHitDetectionStates.None;
		setParameter("playerAttack", 0);
		setParameter("playerSpell", 0);
		setParameter("playerSpecialAttack", 0);
		setParameter("playerDamage", 0);
		setParameter("playerJump", false);
		playerAttack.performanceStarted = false;
		playerSpecialAttack.performanceStarted = false;
		playerSpell.performanceStarted = false;
		playerDamage.performanceStarted = false;
	}
	
	public void resetFullParameters() {
		activateWeaponTrails(false);
		enemyHitDetection = EnemyHitDetectionStates.None;
		setParameter("playerCombo", 0);
		setParameter("playerSwitch", false, weltadexAnimator);
		setParameter("playerSwitch", false, ezzilAnimator);
		// The model that has been switched away from gets its speed zeroed, so it will not resume
		// running when shown again.
		if(WeltadexGame.currentChar == Chars.Weltadex) ezzilAnimator.SetFloat("playerSpeed", 0); else weltadexAnimator.SetFloat("playerSpeed", 0);
		playerCombo.performanceStarted = false;
		playerSwitch.performanceStarted = false;
	}
	
	/// <summary>
	/// Does nothing on a coop Slave. With overwrite false a clip plays only when the source is
	/// idle, so a damage voice cannot cut off another voice; a missing clip is only logged.
	/// </summary>
	public void playAudioClip(AudioClip clip, AudioSource source, float delay, bool loop, bool overwrite) {
		if(clip && WeltadexGame.coopMode != CoopModes.Slave) {
			if (!source.isPlaying || overwrite) {
				source.clip = clip;
				source.loop = loop;
				source.PlayDelayed(delay);
			}
		} else if(!clip) WeltadexGame.debugLog("SoundClip " + clip + " not available.");
	}
	public void playAudioClip(AudioClip clip, AudioSource source) { playAudioClip(clip, source, 0, false, true); }

	public void stopAudioSource(AudioSource source) {
		source.Stop();
	}
	
	/// <summary>
	/// Only weapons tagged for the current character emit when activating; every other weapon, and
	/// all weapons when deactivating, stop emitting.
	/// </summary>
	public void activateWeaponTrails(bool activate) {
		Component[] weapons = GetComponentsInChildren(typeof(WeltadexWeapon));
		for(int i=0; i < weapons.Length; i++) {
			if(activate) if((WeltadexGame.currentChar == Chars.Weltadex && (weapons[i] as WeltadexWeapon).gameObject.tag == "weltadexWeapon") || (WeltadexGame.currentChar == Chars.Ezzil && (weapons[i] as WeltadexWeapon).gameObject.tag == "ezzilWeapon")) {
				(weapons[i] as WeltadexWeapon).emit = true;
				continue;
			} 
			(weapons[i] as WeltadexWeapon).emit = false;
		}
	}
	
	/// <summary>
	/// Attack numbers 1 to 3 index the sound arrays at 0 to 2; both clips start after 0.2 s, and
	/// the animator parameter is set only on the first frame of the attack.
	/// </summary>
	public void performAttack() {
		if(!playerAttack.performanceStarted) {
			if(WeltadexGame.currentChar == Chars.Weltadex) {
				playAudioClip(weltadex.sounds.attacks[playerAttack.intParameter - 1], audioSources.attacks, 0.2f, false, true);
				playAudioClip(weltadex.sounds.attackVoices[playerAttack.intParameter - 1], audioSources.voice, 0.2f, false, true);
			}
			if(WeltadexGame.currentChar == Chars.Ezzil) {
				playAudioClip(ezzil.sounds.attacks[playerAttack.intParameter - 1], audioSources.attacks, 0.2f, false, true);
				playAudioClip(ezzil.sounds.attackVoices[playerAttack.intParameter - 1], audioSources.voice, 0.2f, false, true);
			}
			activateWeaponTrails(true);
			setParameter("playerAttack", playerAttack.intParameter);
			playerAttack.performanceStarted = true;
		}
	}

	/// <summary>
	/// Unlike performAttack, weapon trails are switched on again every frame the combo runs.
	/// </summary>
	public void performCombo() {
		if(!playerCombo.performanceStarted) {
			if(WeltadexGame.currentChar == Chars.Weltadex) {
				playAudioClip(weltadex.sounds.combos[playerCombo.intParameter - 1], audioSources.attacks, 0.2f, false, true);
				playAudioClip(weltadex.sounds.comboVoices[playerCombo.intParameter - 1], audioSources.voice, 0.2f, false, true);
			}
			if(WeltadexGame.currentChar == Chars.Ezzil) {
				playAudioClip(ezzil.sounds.combos[playerCombo.intParameter - 1], audioSources.attacks, 0.2f, false, true);
				playAudioClip(ezzil.sounds.comboVoices[playerCombo.intParameter - 1], audioSources.voice, 0.2f, false, true);
			}
			setParameter("playerCombo", playerCombo.intParameter);
			playerCombo.performanceStarted = true;
		}
		activateWeaponTrails(true);
	}

	/// <summary>
	/// Fired from the spell's in-between animator state. With auto-aim and a far target, the
	/// projectile is turned towards that enemy on the ground plane; otherwise it follows the
	/// character's facing. Force is the projectile's speed along that direction.
	/// </summary>
	public void performSpell() {
		if(WeltadexGame.currentChar == Chars.Weltadex) {
			playAudioClip(weltadex.sounds.spells[playerSpell.intParameter - 1], audioSources.effects);
			playAudioClip(weltadex.sounds.spellVoices[playerSpell.intParameter - 1], audioSources.voice);
		}
		GameObject spellProjectile = null;
		if(autoAim && autoAimEnemyFar) {
			Vector3 moveVector = autoAimEnemyFar.transform.position - weltadex.spellInstanciationTransform.position;
			moveVector.y = 0;
			Quaternion shootDirection = Quaternion.LookRotation(moveVector);
			spellProjectile = (GameObject)Instantiate(weltadex.spellPrefab, weltadex.spellInstanciationTransform.position, shootDirection);
			spellProjectile.rigidbody.AddForce(moveVector.normalized * (spellProjectile.GetComponent(typeof(WeltadexProjectile)) as WeltadexProjectile).speed);
		} else {
			spellProjectile = (GameObject)Instantiate(weltadex.spellPrefab, weltadex.spellInstanciationTransform.position, transform.rotation);
			spellProjectile.rigidbody.AddForce(transform.forward * (spellProjectile.GetComponent(typeof(WeltadexProjectile)) as WeltadexProjectile).speed);
		}
		(spellProjectile.GetComponent(typeof(WeltadexProjectile)) as WeltadexProjectile).damage = Random.Range(weltadex.damage.spell.min, weltadex.damage.spell.max);
		// The Slave side does not reset the reload, so the reload state follows the partner's
		// side.
		if(WeltadexGame.coopMode != CoopModes.Slave) WeltadexGame.reloadables.weltadexSpell.reset();
		setParameter("playerSpell", 0);
	}
	
	public void performSpecialAttack() {
		if(WeltadexGame.currentChar == Chars.Ezzil) playAudioClip(ezzil.sounds.specialAttackVoices[playerSpecialAttack.intParameter - 1], audioSources.voice);
		// Creates specialAttackBlastEffectCount blasts with delays growing 0.15 s apart. Example:
		// four blasts get delays 0, 0.15, 0.3 and 0.45, and those with odd indices (1 and 3) roll
		// in the negative direction.
		for(int i=0; i < ezzil.specialAttackBlastEffectCount; i++) {
			GameObject blast = (GameObject)Instantiate(ezzil.specialAttackBlastEffect, ezzil.specialAttackInstanciationTransform.position, transform.rotation);
			(blast.GetComponent(typeof(WeltadexBlastEffect)) as WeltadexBlastEffect).delay = i * 0.15f;
			if(i % 2 > 0) (blast.GetComponent(typeof(WeltadexBlastEffect)) as WeltadexBlastEffect).rollDirPositive = false;
		}
		if(WeltadexGame.coopMode != CoopModes.Slave) WeltadexGame.reloadables.ezzilSpecialAttack.reset();
		setParameter("playerSpecialAttack", 0);
	}

	/// <summary>
	/// With overwrite false the damage voice is skipped if the voice source is already playing.
	/// </summary>
	public void performDamage() {
		if(!playerDamage.performanceStarted) {
			setParameter("playerDamage", playerDamage.intParameter);
			if(WeltadexGame.currentChar == Chars.Weltadex) playAudioClip(weltadex.sounds.damageVoices[playerDamage.intParameter - 1], audioSources.voice, 0, false, false);
			if(WeltadexGame.currentChar == Chars.Ezzil) playAudioClip(ezzil.sounds.damageVoices[playerDamage.intParameter - 1], audioSources.voice, 0, false, false);
			playerDamage.performanceStarted = true;
		}
	}
	
	public void performDeath() {
		if(!playerDeath.performanceStarted) {
			setParameter("playerDeath", playerDeath.boolParameter);
			if(WeltadexGame.currentChar == Chars.Weltadex) playAudioClip(weltadex.sounds.death, audioSources.voice);
			if(WeltadexGame.currentChar == Chars.Ezzil) playAudioClip(ezzil.sounds.death, audioSources.voice);
			playerDeath.performanceStarted = true;
		}
	}
	
	/// <summary>
	/// Each attack type triggers its own sensor once, then waits until the sensor has stopped
	/// searching and applies damage a single time per action. A normal attack damages only the
	/// first enemy found; combo and special attack damage all of them, and the special attack also
	/// pushes them away from the player.
	/// </summary>
	public void detectEnemyHit(AttackTypes type) {
		List<GameObject> enemyHits = null;
		int curDamage;
		switch(type) {
			case AttackTypes.Attack:
				if(enemyHitDetection == EnemyHitDetectionStates.None) {
					attackHitSensor.Sense();
					enemyHitDetection = EnemyHitDetectionStates.Started;
				}
				if(!attackHitSensor.searching && enemyHitDetection == EnemyHitDetectionStates.Started) {
					enemyHits = attackHitSensor.GetObjectsWithAspect("enemyHit");
					if(enemyHits.Count > 0) {
						GameObject enemyHit = enemyHits[0];
						// Damage is drawn from the character's range and negated, because
						// changeEnemyHealth takes a change of health.
						if(WeltadexGame.currentChar == Chars.Weltadex) curDamage = -Random.Range(weltadex.damage.attack.min, weltadex.damage.attack.max); else curDamage = -Random.Range(ezzil.damage.attack.min, ezzil.damage.attack.max);
						(enemyHit.GetComponent(typeof(WeltadexEnemyController)) as WeltadexEnemyController).changeEnemyHealth(curDamage);
					}
					enemyHitDetection = EnemyHitDetectionStates.Completed;
				}
				break;
			case AttackTypes.Combo:
				if(enemyHitDetection == EnemyHitDetectionStates.None) {
					comboHitSensor.Sense();
					enemyHitDetection = EnemyHitDetectionStates.Started;
				}
				if(!comboHitSensor.searching && enemyHitDetection == EnemyHitDetectionStates.Started) {
					enemyHits = comboHitSensor.GetObjectsWithAspect("enemyHit");
					if(enemyHits.Count > 0) {
						WeltadexGame.debugLog("Combo enemies hit " + enemyHits.Count);
						foreach(GameObject enemyHit in enemyHits) {
							if(WeltadexGame.currentChar == Chars.Weltadex) curDamage = -Random.Range(weltadex.damage.combo.min, weltadex.damage.combo.max); else curDamage = -Random.Range(ezzil.damage.combo.min, ezzil.damage.combo.max);
							(enemyHit.GetComponent(typeof(WeltadexEnemyController)) as WeltadexEnemyController).changeEnemyHealth(curDamage);
						}
					}
					enemyHitDetection = EnemyHitDetectionStates.Completed;
				}
				break;
			case AttackTypes.SpecialAttack:
				if(enemyHitDetection == EnemyHitDetectionStates.None) {
					specialAttackHitSensor.Sense();
					enemyHitDetection = EnemyHitDetectionStates.Started;
				}
				if(!specialAttackHitSensor.searching && enemyHitDetection == EnemyHitDetectionStates.Started) {
					enemyHits = specialAttackHitSensor.GetObjectsWithAspect("enemyHit");
					if(enemyHits.Count > 0) {
						WeltadexGame.debugLog("SpecialAttack enemies hit " + enemyHits.Count);
						foreach(GameObject enemyHit in enemyHits) {
							if(WeltadexGame.currentChar == Chars.Weltadex) curDamage = -Random.Range(weltadex.damage.specialAttack.min, weltadex.damage.specialAttack.max); else curDamage = -Random.Range(ezzil.damage.specialAttack.min, ezzil.damage.specialAttack.max);
							(enemyHit.GetComponent(typeof(WeltadexEnemyController)) as WeltadexEnemyController).changeEnemyHealth(curDamage);
							(enemyHit.GetComponent(typeof(WeltadexEnemyController)) as WeltadexEnemyController).applyImpactFrom(transform.position, ezzil.specialAttackForce);
						}
					}
					enemyHitDetection = EnemyHitDetectionStates.Completed;
				}
				break;
		}
	}

	/// <summary>
	/// The sound plays only once per switch, but the effect is repositioned, reseeded and played on
	/// every frame while the switch is pending; the effect's local z is derived from playerSpeed
	/// through WeltadexUtils.map.
	/// </summary>
	public void playSwitchEffect() {
		if(!playerSwitch.performanceStarted) {
			if(WeltadexGame.currentChar == Chars.Weltadex) playAudioClip(weltadex.sounds.charSwitch, audioSources.effects); else playAudioClip(ezzil.sounds.charSwitch, audioSources.effects);
			playerSwitch.performanceStarted = true;
		}
		float mappedSpeed = WeltadexUtils.map(playerSpeed, 0, 1, 0, 1.8f);
		if(WeltadexGame.currentChar == Chars.Weltadex) {
			Vector3 effectLocalPositionWeltadex = weltadex.switchEffect.transform.localPosition;
			effectLocalPositionWeltadex.z = mappedSpeed;
			weltadex.switchEffect.transform.localPosition = effectLocalPositionWeltadex;
			weltadex.switchEffect.randomSeed = (uint)Random.Range(0, 10000);
			weltadex.switchEffect.Play();
		} else {
			Vector3 effectLocalPositionEzzil = ezzil.switchEffect.transform.localPosition;
			effectLocalPositionEzzil.z = mappedSpeed;
			ezzil.switchEffect.transform.localPosition = effectLocalPositionEzzil;
			ezzil.switchEffect.randomSeed = (uint)Random.Range(0, 10000);
			ezzil.switchEffect.Play();
		}
	}

	/// <summary>
	/// Swaps the current character, animator and collider shape, shows the new model and hides the
	/// old one, then clears the switch flag on both animators. The coop partner is told the switch
	/// is complete only when the new current character is the coop character.
	/// </summary>
	public void switchChars() {
		if(playerSwitch.boolParameter) {
			if(WeltadexGame.currentChar == Chars.Weltadex) {
				WeltadexGame.setCurrentChar(Chars.Ezzil);
				currentAnimator = ezzilAnimator;
				Vector3 charControllerCenter = charController.center;
				charControllerCenter.y = ezzil.centerY;
				charController.center = charControllerCenter;
				charController.radius = ezzil.radius;
				charController.height = ezzil.height;
				WeltadexUtils.showGameObject(ezzil.gameObj);
				WeltadexUtils.hideGameObject(weltadex.gameObj);
			} else {
				WeltadexGame.setCurrentChar(Chars.Weltadex);
				currentAnimator = weltadexAnimator;
				Vector3 charControllerCenter = charController.center;
				charControllerCenter.y = weltadex.centerY;
				charController.center = charControllerCenter;
				charController.radius = weltadex.radius;
				charController.height = weltadex.height;
				WeltadexUtils.showGameObject(weltadex.gameObj);
				WeltadexUtils.hideGameObject(ezzil.gameObj);
			}
			if(WeltadexGame.coopMode != CoopModes.None && WeltadexGame.currentChar == WeltadexGame.coopChar) WeltadexGameSocket.sendImportant("coopPlayerSwitchToComplete", WeltadexGame.currentChar);
			setParameter("playerSwitch", false, weltadexAnimator);
			setParameter("playerSwitch", false, ezzilAnimator);
		}
	}
	
	public void changePlayerHealth(float amount) { WeltadexGame.changePlayerHealth(amount, WeltadexGame.currentChar); }
	
	/// <summary>
	/// Sets the death flag directly rather than through setParameterVar and sends it over the
	/// socket; the animator receives it later, when performActions runs performDeath.
	/// </summary>
	public void die() {
		playerDeath.boolParameter = true;
		WeltadexGameSocket.send("playerDeath", playerDeath.boolParameter);
		(GetComponent(typeof(Entity)) as Entity).DeactivateEntity();
	}

	/// <summary>
	/// Stores the value first (and perhaps sends it to the coop partner), then writes it to the
	/// current animator, choosing the method from the boxed runtime type. Example: a float literal
	/// arrives as Single and goes to SetFloat; a double would only log a warning.
	/// </summary>
	public void setParameter(string parameterName, object parameterVal) {
		setParameterVar(parameterName, parameterVal);
		if(currentAnimator) {
			string valType = parameterVal.GetType().Name;
			if(valType == "Single") currentAnimator.SetFloat(parameterName, (float)parameterVal); else if(valType == "Int32") currentAnimator.SetInteger(parameterName, (int)parameterVal); else if(valType == "Boolean") currentAnimator.SetBool(parameterName, (bool)parameterVal); else WeltadexGame.warningLog("Unrecognised parameter type: " + parameterVal.GetType().Name);
		}
	}

	/// <summary>
	/// Same as the two-argument version but targets a given animator, for writes that must reach
	/// the character not currently shown.
	/// </summary>
	public void setParameter(string parameterName, object parameterVal, Animator animator) {
		setParameterVar(parameterName, parameterVal);
		if(animator) {
			string valType = parameterVal.GetType().Name;
			if(valType == "Single") animator.SetFloat(parameterName, (float)parameterVal); else if(valType == "Int32") animator.SetInteger(parameterName, (int)parameterVal); else if(valType == "Boolean") animator.SetBool(parameterName, (bool)parameterVal); else WeltadexGame.warningLog("Unrecognised parameter type: " + parameterVal.GetType().Name);
		}
	}

	/// <summary>
	/// Mirrors animator parameters into the action objects and decides what to send. Speed goes out
	/// only from the Master controlling the coop character, damage and death from the Master, and
	/// the attack types only for nonzero new values while the current character is the coop
	/// character. A jump goes out only for a bool true; switch and unknown names such as
	/// playerTouchDown are never sent, and unknown names are not stored.
	/// </summary>
	public void setParameterVar(string parameterName, object parameterVal) {
		bool send = false;
		bool sendImportant = false;
		switch(parameterName) {
			case "playerSpeed":
				if(playerSpeed != System.Convert.ToSingle(parameterVal) && WeltadexGame.coopMode == CoopModes.Master && WeltadexGame.currentChar == WeltadexGame.coopChar) send = true;
				playerSpeed = System.Convert.ToSingle(parameterVal);
				break;
			case "playerDeath":
				if(playerDeath.boolParameter != System.Convert.ToBoolean(parameterVal) && WeltadexGame.coopMode == CoopModes.Master) sendImportant = true;
				playerDeath.boolParameter = System.Convert.ToBoolean(parameterVal);
				break;
			case "playerSwitch":
				playerSwitch.boolParameter = System.Convert.ToBoolean(parameterVal);
				break;
			case "playerDamage":
				if(playerDamage.intParameter != System.Convert.ToInt32(parameterVal) && WeltadexGame.coopMode == CoopModes.Master) send = true;
				playerDamage.intParameter = System.Convert.ToInt32(parameterVal);
				break;
			case "playerAttack":
				if(playerAttack.intParameter != System.Convert.ToInt32(parameterVal) && System.Convert.ToInt32(parameterVal) != 0 && WeltadexGame.currentChar == WeltadexGame.coopChar) sendImportant = true;
				playerAttack.intParameter = System.Convert.ToInt32(parameterVal);
				break;
			case "playerCombo":
				if(playerCombo.intParameter != System.Convert.ToInt32(parameterVal) && System.Convert.ToInt32(parameterVal) != 0 && WeltadexGame.currentChar == WeltadexGame.coopChar) sendImportant = true;
				playerCombo.intParameter = System.Convert.ToInt32(parameterVal);
				break;
			case "playerSpell":
				if(playerSpell.intParameter != System.Convert.ToInt32(parameterVal) && System.Convert.ToInt32(parameterVal) != 0 && WeltadexGame.currentChar == WeltadexGame.coopChar) sendImportant = true;
				playerSpell.intParameter = System.Convert.ToInt32(parameterVal);
				break;
			case "playerSpecialAttack":
				if(playerSpecialAttack.intParameter != System.Convert.ToInt32(parameterVal) && System.Convert.ToInt32(parameterVal) != 0 && WeltadexGame.currentChar == WeltadexGame.coopChar) sendImportant = true;
				playerSpecialAttack.intParameter = System.Convert.ToInt32(parameterVal);
				break;
			case "playerJump":
				if(parameterVal is bool && (bool)parameterVal && WeltadexGame.currentChar == WeltadexGame.coopChar) sendImportant = true;
				playerJump.boolParameter = System.Convert.ToBoolean(parameterVal);
				break;
		}
		// When both flags are set, only the important channel is used.
		if(send && !sendImportant) WeltadexGameSocket.send(parameterName, parameterVal); else if(sendImportant) WeltadexGameSocket.sendImportant(parameterName, parameterVal);
	}

	void OnControllerColliderHit (ControllerColliderHit hit) {
	}
	
	/// <summary>
	/// Builds camera-relative axes on the ground plane; right is forward turned 90° clockwise about
	/// Y, so forward (0,0,1) gives right (1,0,0).
	/// </summary>
	public void UpdateSmoothedMovementDirection () {
		Transform cameraTransform = Camera.main.transform;
		Vector3 forward = cameraTransform.TransformDirection(Vector3.forward);
		forward.y = 0;
		forward = forward.normalized;
		Vector3 right = new Vector3(forward.z, 0, -forward.x);

		// Inputs are read unless this is a coop Slave not controlling the current character;
		// otherwise the axis values already stored are used.
		if(WeltadexGame.coopMode != CoopModes.Slave || WeltadexGame.currentChar == WeltadexGame.coopChar) getMovementInputs();
		if(inputVer < -0.2f) movingBack = true; else movingBack = false;
	
		bool wasMoving = isMoving;
		isMoving = Mathf.Abs(inputHor) > 0.1f || Mathf.Abs(inputVer) > 0.1f;
		
		Vector3 targetDirection = inputHor * right + inputVer * forward;

		if (IsGrounded()) {
			lockCameraTimer += Time.deltaTime;
			if (isMoving != wasMoving) lockCameraTimer = 0.0f;
			if (targetDirection != Vector3.zero) {
				// Nearly stopped, the character snaps straight to the input direction, except in
				// the Leap input mode, which turns at rotateSpeedLeap; otherwise it turns at
				// rotateSpeed. The 1000 magnitude delta together with normalizing keeps the result
				// a unit vector.
				if(moveSpeed < 0.1f && IsGrounded() && WeltadexGame.inputMode != InputModes.Leap) moveDirection = targetDirection.normalized; else if(moveSpeed < 0.15f && IsGrounded() && WeltadexGame.inputMode == InputModes.Leap) {
					moveDirection = Vector3.RotateTowards(moveDirection, targetDirection, rotateSpeedLeap * Mathf.Deg2Rad * Time.deltaTime, 1000);
					moveDirection = moveDirection.normalized;
				} else {
					moveDirection = Vector3.RotateTowards(moveDirection, targetDirection, rotateSpeed * Mathf.Deg2Rad * Time.deltaTime, 1000);
					moveDirection = moveDirection.normalized;
				}
			}
			float curSmooth = speedSmoothing * Time.deltaTime;
			// Input length is capped at 1, so a diagonal of (1,1) with length about 1.41 still
			// gives full speed.
			float targetSpeed = Mathf.Min(targetDirection.magnitude, 1.0f);
			moveSpeed = Mathf.Lerp(moveSpeed, targetSpeed, curSmooth);
		} else {
			if(jumping) lockCameraTimer = 0.0f;
			// In the air, held input adds up to inAirControlAcceleration units per second squared
			// of drift; Update clears it on landing.
			if(WeltadexGame.coopMode != CoopModes.Slave && isMoving) inAirVelocity += targetDirection.normalized * Time.deltaTime * inAirControlAcceleration;
		}
	}

	/// <summary>
	/// Works in two steps while the jump flag is set: on the ground with the upper body idle it
	/// starts the jump animation and sounds, and once the upper body reaches jumpInAir it clears
	/// the flags and applies the lift. The lift therefore starts on the animation's timing, not on
	/// the key press.
	/// </summary>
	public void ApplyJumping () {
		if (lastJumpTime + jumpRepeatTime > Time.time) return;
		if(playerJump.boolParameter) {
			if (IsGrounded() && layerUpperBodyState.IsName("layerUpperBody.noAction")) {
				setParameter("playerJump", playerJump.boolParameter);
				if(WeltadexGame.currentChar == Chars.Weltadex) {
					playAudioClip(weltadex.sounds.jumpTouchUp, audioSources.movement);
					playAudioClip(weltadex.sounds.jumpUpVoice, audioSources.voice);
				}
				if(WeltadexGame.currentChar == Chars.Ezzil) {
					playAudioClip(ezzil.sounds.jumpTouchUp, audioSources.movement);
					playAudioClip(ezzil.sounds.jumpUpVoice, audioSources.voice);
				}
			} 
			else if(layerUpperBodyState.IsName("layerUpperBody.jumpInAir")) {
				setParameter("playerTouchDown", false);
				setParameter("playerJump", false);
				float jumpHeight;
				if(WeltadexGame.currentChar == Chars.Weltadex) jumpHeight = weltadex.jumpHeight; else jumpHeight = ezzil.jumpHeight;
				verticalSpeed = CalculateJumpVerticalSpeed(jumpHeight);
				// SendMessage also reaches this component's own DidJump, which sets jumping and
				// starts the jumpRepeatTime lockout.
				SendMessage("DidJump", SendMessageOptions.DontRequireReceiver);
			}
		}
	}

	/// <summary>
	/// Apex is detected when vertical speed falls to zero during a jump. When grounded, a small
	/// downward speed keeps the controller pressed onto the ground; the touch-down parameter and
	/// sound are triggered if the animator is still in a jumpInAir state.
	/// </summary>
	public void ApplyGravity () {
		if (jumping && !jumpingReachedApex && verticalSpeed <= 0.0f) {
			jumpingReachedApex = true;
			SendMessage("DidJumpReachApex", SendMessageOptions.DontRequireReceiver);
		}
		if(IsGrounded()) {
			verticalSpeed = -0.01f;
			if(layerDefaultState.IsName("layerDefault.jumpInAir") || layerUpperBodyState.IsName("layerUpperBody.jumpInAir")) {
				setParameter("playerTouchDown", true);
				if(WeltadexGame.currentChar == Chars.Weltadex) playAudioClip(weltadex.sounds.jumpTouchDown, audioSources.movement);
				if(WeltadexGame.currentChar == Chars.Ezzil) playAudioClip(ezzil.sounds.jumpTouchDown, audioSources.movement);
			}
		} else {
			verticalSpeed -= gravity * Time.deltaTime;
		}
	}
	
	/// <summary>
	/// Speed needed to rise to the target height under this gravity, v = sqrt(2hg); a height of 2
	/// with gravity 25 gives 10.
	/// </summary>
	public float CalculateJumpVerticalSpeed (float targetJumpHeight) {
		return Mathf.Sqrt(2 * targetJumpHeight * gravity);
	}
	
	public void DidJump () {
		jumping = true;
		jumpingReachedApex = false;
		lastJumpTime = Time.time;
		lastJumpStartHeight = transform.position.y;
		lastJumpButtonTime = -10;
	}

	public float GetSpeed () {
		return moveSpeed;
	}
	
	public bool IsJumping () {
		return jumping;
	}
	
	public bool IsGrounded () {
		return charController.isGrounded;
	}
	
	public Vector3 GetDirection () {
		return moveDirection;
	}
	
	public bool IsMovingBackwards () {
		return movingBack;
	}
	
	public float GetLockCameraTimer () {
		return lockCameraTimer;
	}

	/// <summary>
	/// Reads the inputs itself before testing, so calling it can also send axis updates in coop;
	/// the check passes when the two absolute axis values add up to more than 0.5.
	/// </summary>
	public bool IsMoving () {
		getMovementInputs();
		return Mathf.Abs(inputVer) + Mathf.Abs(inputHor) > 0.5f;
	}
	
	public bool HasJumpReachedApex () {
		return jumpingReachedApex;
	}
	
	public bool IsGroundedWithTimeout () {
		return lastGroundedTime + groundedTimeout > Time.time;
	}
	
	/// <summary>
	/// Only the local controller of the current character reads devices; the None input mode, or a
	/// missing touchstick, leave the previous values in place.
	/// </summary>
	public void getMovementInputs() {
		float prevInputHor = inputHor;
		float prevInputVer = inputVer;
		if(WeltadexGame.coopMode == CoopModes.None || (WeltadexGame.coopMode != CoopModes.None && WeltadexGame.currentChar == WeltadexGame.coopChar)) {
			switch(WeltadexGame.inputMode) {
				case InputModes.None:
					break;
				case InputModes.Default:
					inputHor = Input.GetAxis("Horizontal");
					inputVer = Input.GetAxis("Vertical");
					break;
				case InputModes.Leap:
					inputHor = WeltadexTouchlessActionBoard.GetAxis("Horizontal");
					inputVer = WeltadexTouchlessActionBoard.GetAxis("Vertical");
					break;
				case InputModes.Touches:
					if(WeltadexGame.generalInterface.hud.touchsticks.touchstickL) {
						inputHor = WeltadexGame.generalInterface.hud.touchsticks.touchstickL.GetAxis("Horizontal");
						inputVer = WeltadexGame.generalInterface.hud.touchsticks.touchstickL.GetAxis("Vertical");
					}
					break;
				default:
					break;
			}
		}
		// Changed axis values are sent as invariant-culture text so the partner parses them
		// regardless of locale.
		if(WeltadexGame.coopMode != CoopModes.None && WeltadexGame.currentChar == WeltadexGame.coopChar) {
			if(prevInputHor != inputHor) WeltadexGameSocket.send(new WeltadexGameSocketObject("axisHorizontal", inputHor.ToString(System.Globalization.CultureInfo.InvariantCulture)));
			if(prevInputVer != inputVer) WeltadexGameSocket.send(new WeltadexGameSocketObject("axisVertical", inputVer.ToString(System.Globalization.CultureInfo.InvariantCulture)));
		}
	}
}
