using UnityEngine;
using RAIN.Core;
using RAIN.Sensors;

/// <summary>
/// Grows its BoxCollider each frame while searching until every axis reaches maxSize, then snaps
/// back to minSize and stops.
/// </summary>
[System.Serializable]
public class YoyoBoxSensor : BoxSensor
{
	public ExpandConstraints expandConstraints;
	// the speed at which boundaries of BoxCollider expand
	public Vector3 expandRate = new Vector3(0.1f, 0.1f, 0.1f);
	// Speed multipler for expanding BoxCollider
	public float expandRateMultiplier = 60.0f;
	// Smallest size to which the collider should expand
	public Vector3 minSize = new Vector3(1f, 1f, 1f);
	// Maximum size to which the collider should expand
	public Vector3 maxSize = new Vector3(2f, 2f, 2f);
	// Whether or not yoyoboxsensor is in use
	public bool searching = false;
	
	// Reference to the yoyo box collider
	private BoxCollider yoyoCollider;
	// Origin of the collider
	private Vector3 yoyoColliderOrigCenter;
	// Original size of the collider
	private Vector3 yoyoColliderOldSize;
	
	/// <summary>
	/// Needs a BoxCollider on this object, or reading center throws.
	/// </summary>
	public override void Awake() {
		yoyoCollider = (BoxCollider)GetComponent(typeof(BoxCollider));
		yoyoColliderOrigCenter = yoyoCollider.center;
		yoyoColliderOldSize = yoyoCollider.size;
	}
	

	public override void LateUpdate() {
		if (searching) {
			expandCollider();
			constrainCollider();
		}
		// Equality is reached because expandCollider clamps each axis to exactly maxSize, so the
		// reset fires only once all three axes are clamped.
		if (yoyoCollider.size == maxSize) {
			// reset sensor since we have reached our maximum expansion
			searching = false;
			// Restoring the original center undoes the shifts made by constrainCollider.
			yoyoCollider.center = yoyoColliderOrigCenter;
			yoyoCollider.size = minSize;
		}
	}
	
	public virtual void expandCollider() {
		// the magnitude of expansion of the collider this frame
		var expandAmount = yoyoCollider.size + expandRate * Time.deltaTime * expandRateMultiplier;
		// constrain on x axis growth
		if (expandAmount.x >= maxSize.x) expandAmount.x = maxSize.x;
		// constrain on y axis growth
		if (expandAmount.y >= maxSize.y) expandAmount.y = maxSize.y;
		// constrain on z axis growth
		if (expandAmount.z >= maxSize.z) expandAmount.z = maxSize.z;
		// apply growth vector to yoyoCollider's size
		yoyoCollider.size = expandAmount;
	}
	
	// Method for constraining the size of the box collider's expansion by
	// translating origin of Box Collider to accomodate size change in certain
	// directions
	
	public virtual void constrainCollider() {
		// constrain growth on x axis
		if (expandConstraints.x != ExpandConstraintDirection.None) {
			if (expandConstraints.x == ExpandConstraintDirection.Forward) {
				// Growth is split between both faces, so moving the center back by half of it
				// keeps the +x face fixed and all growth goes toward -x.
				var xConstraint = yoyoCollider.center.x - (expandRate.x * Time.deltaTime * expandRateMultiplier / 2);
				var tempCenter = yoyoCollider.center;
				tempCenter.x = xConstraint;
				yoyoCollider.center = tempCenter;
			}
			// constrain other way
			else {
				// Here the -x face stays fixed and growth goes toward +x.
				var xConstraint = yoyoCollider.center.x + (expandRate.x * Time.deltaTime * expandRateMultiplier / 2);
				var tempCenter = yoyoCollider.center;
				tempCenter.x = xConstraint;
				yoyoCollider.center = tempCenter;
			}
		}
		// constrain growth on y axis
		if (expandConstraints.y != ExpandConstraintDirection.None) {
			if (expandConstraints.y == ExpandConstraintDirection.Forward) {
				var yConstraint = yoyoCollider.center.y - (expandRate.y * Time.deltaTime * expandRateMultiplier / 2);
				var tempCenter = yoyoCollider.center;
				tempCenter.y = yConstraint;
				yoyoCollider.center = tempCenter;
			}
			// constrain other way
			else {
				var yConstraint = yoyoCollider.center.y + (expandRate.y * Time.deltaTime * expandRateMultiplier / 2);
				var tempCenter = yoyoCollider.center;
				tempCenter.y = yConstraint;
				yoyoCollider.center = tempCenter;
			}
		}
		// constrain growth on z axis
		if (expandConstraints.z != ExpandConstraintDirection.None) {
			if (expandConstraints.z == ExpandConstraintDirection.Forward) {
				var zConstraint = yoyoCollider.center.z - (expandRate.z * Time.deltaTime * expandRateMultiplier / 2);
				var tempCenter = yoyoCollider.center;
				tempCenter.z = zConstraint;
				yoyoCollider.center = tempCenter;
			}
			// constrain other way
			else {
				var zConstraint = yoyoCollider.center.z + (expandRate.z * Time.deltaTime * expandRateMultiplier / 2);
				var tempCenter = yoyoCollider.center;
				tempCenter.z = zConstraint;
				yoyoCollider.center = tempCenter;
			}
		}
	}
	
	// Tell the sensor to start searching
	
	public override void Sense() {
		// Growth starts on the next LateUpdate.
		searching = true;
	}
}
