/*
 * Melee weapon trail that moves its trail object under the scene object named "temp" at start and
 * can attach the weapon to a given transform with fixed offsets.
 */
using UnityEngine;

public class WeltadexWeapon : MeleeWeaponTrail {
	
	public bool attachOnStart;
	
	public Transform attachPoint;
	public Vector3 attachPosition = Vector3.zero;
	public Vector3 attachRotation = Vector3.zero;
	public Vector3 attachScale = Vector3.one;
	
	public override void Start()
	{
		base.Start();
		
		
		// With the trail object under "temp" rather than the weapon, it does not inherit the
		// weapon's movement.
		_o.transform.parent = GameObject.Find("temp").transform;
		
		if(attachOnStart) attach();
		
	}
	
	public override void Update()
	{
		base.Update();
	}
	
	public virtual void attach()
	{
		transform.parent = attachPoint;
		transform.localPosition = attachPosition;
		// Rotation is set in world space, while position and scale are local to attachPoint.
		transform.rotation = Quaternion.Euler(attachRotation);
		transform.localScale = attachScale;
	}
	
	public virtual object emit {
		set {
			// Convert.ToBoolean accepts bools, numbers (non-zero is true) and "True"/"False"
			// strings, and throws on other text.
			Emit = System.Convert.ToBoolean(value);
		}
	}
}
