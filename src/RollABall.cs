using UnityEngine;
using System;

[System.Serializable]
[RequireComponent (typeof(Rigidbody))]
public class RollABall : MonoBehaviour {
	
	// These variables get assigned in the inspector
	public Vector3 tilt = Vector3.zero;
	public float speed;
	
	// These get assigned in Start()
	private float circ;
	private Vector3 previousPosition;

	// Use this for initialization
	public virtual void Start () {
		// Uses the x half-extent as the radius, so this assumes a sphere.
		circ = (float) Math.PI * 2 * collider.bounds.extents.x;
		previousPosition = transform.position;
	}
	
	// Update is called once per frame
	public virtual void Update () {
		tilt.x = -Input.acceleration.y;
		tilt.z = Input.acceleration.x;
		rigidbody.AddForce(tilt * speed * Time.deltaTime);
	}
	
	public virtual void LateUpdate () {
		var spin = (transform.position - previousPosition);
		// Rotating the travel 90° about world up gives the rolling axis, and moving one
		// circumference gives 360°.
		spin = new Vector3(spin.z, 0, -spin.x);
		transform.Rotate(spin / circ * 360, Space.World);
		previousPosition = transform.position;
	}
}
