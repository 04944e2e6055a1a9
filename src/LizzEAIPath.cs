using UnityEngine;
using Pathfinding;

/// <summary>
/// The enemies' base on AIPath: it declares what the enemy controllers override and keeps
/// currentSpeed, the speed of the last move, which the animator reads as charSpeed.
/// </summary>
[System.Serializable]
public class LizzEAIPath : AIPath
{
	internal float currentSpeed;

	public override void Update()
	{
		base.Update();
		currentSpeed = velocity.magnitude;
	}

	public virtual void setForwardEndDist() {}
	public virtual void addGameplayGUIObjects() {}
	public virtual void activateGUI(bool showGUI) {}
	public virtual void activateGameplay(bool activate) {}
	public virtual void checkPlayerDistance() {}
	public virtual void checkPlayerSight(bool forcePlayerSight) {}
	public virtual void performSpell(int charSpell) {}
	public virtual void applyImpactFrom(Vector3 impactFrom, float force) {}
	public virtual bool performImpact() { return false; }
	public virtual void changeEnemyHealth(float amount) {}
	public virtual void die() {}
	public virtual void drop() {}
	public virtual void playAudioClip(AudioClip clip, AudioSource source, float delay, bool loop, bool overwrite) {}
	public virtual void playAudioClip(AudioClip clip, AudioSource source) {}
	public virtual void stopAudioSource(AudioSource source) {}
	public virtual void setParameter(string parameterName, object parameterVal) {}
	public virtual void setParameterVar(string parameterName, object parameterVal) {}
	public virtual bool IsGrounded() { return controller.isGrounded; }
	public virtual void Main() {}
}
