/*
 * Subtracts playerDamagePerExecution, 10000 by default, from the player's health each time the
 * base zone runs execute.
 */
using System;
using UnityEngine;
using RAIN.Core;
using RAIN.Action;

[Serializable]
public class WeltadexGameDeathZone : WeltadexGameZone 
{
	public float playerDamagePerExecution;
	
	public WeltadexGameDeathZone()
	{
		playerDamagePerExecution = 10000f;
	}
	
	public override void execute() 
	{
		base.execute();
		
		WeltadexGame.changePlayerHealth(-playerDamagePerExecution, Chars.None);
	}
}
