using System;
using UnityEngine;

/// <summary>
/// Base of the death, rehealth and audio zones: while the game runs and the player stands inside
/// the zone's BoxCollider, execute is called on entering and then every executionInterval seconds.
/// </summary>
[Serializable]
public class WeltadexGameZone : MonoBehaviour
{
	public float executionInterval = 1;
	internal bool playerInZone;
	private float nextExecutionIn;
	private BoxCollider zoneBox;

	public virtual void Start()
	{
		zoneBox = (BoxCollider) GetComponent(typeof(BoxCollider));
	}

	public virtual void Update()
	{
		playerInZone = WeltadexGame.player && WeltadexGame.gameOverState == GameOverStates.None
			&& WeltadexUtils.isInCube(WeltadexGame.player.transform.position, transform.position + zoneBox.center, Vector3.Scale(zoneBox.size, transform.localScale));

		if (!playerInZone)
			nextExecutionIn = 0;
		else if ((nextExecutionIn -= Time.deltaTime) <= 0)
		{
			nextExecutionIn = executionInterval;
			execute();
		}
	}

	public virtual void execute()
	{
	}

	public virtual void resetFade()
	{
	}
}
