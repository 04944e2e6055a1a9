/*
 * Ends the level with a win once the player is within activationRadius of this object and no
 * living, gameplay-activated enemy has the player as its target. levelEnd latches on the first
 * win, so Update stops checking after that.
 */
using System;
using UnityEngine;
using RAIN.Core;

[Serializable]
public class WeltadexGameLevelEnd : MonoBehaviour 
{
	public float activationRadius;
		
	internal bool levelEnd;

	public WeltadexGameLevelEnd()
	{
		activationRadius = 3f;
	}
		
	public virtual void Start()
	{
		
	}
	
	public virtual void Update()
	{
		if(!levelEnd)
		{
			if(Vector3.Distance(transform.position, WeltadexGame.player.transform.position) <= activationRadius)
			{
				// While any enemy still pursues the player, the end is held back and checked again
				// on every following frame until none does.
				if(!checkForPursueingEnemies())
					levelEndReached();
			}
		}
	}
	
	public virtual void OnDrawGizmos()
	{
		Gizmos.DrawWireSphere(this.transform.position, activationRadius);
	}
	
	public virtual bool checkForPursueingEnemies()
	{
		bool playerIsTarget = false;
					
		foreach(WeltadexEnemy enemy in WeltadexGame.enemies)
		{
			if(!enemy.dead && enemy.controller.gameplayActivated && (enemy.controller.target == WeltadexGame.player.transform))
			{
				playerIsTarget = true;
					
				break;
			}
		}
		
		return playerIsTarget;
	}
	
	public virtual void levelEndReached()
	{		
		levelEnd = true;
		
		WeltadexGame.gameWon();
	}
}
