/*
 * Heals the player by rehealthRate each time the zone executes, and shows particles and plays the
 * sound while health is below the current character's original value. Leaving the zone turns the
 * particles off.
 */
using System;
using UnityEngine;
using RAIN.Core;
using RAIN.Action;

[Serializable]
public class WeltadexGameRehealthZone : WeltadexGameZone 
{
	public int rehealthRate;
	public ParticleSystem rehealthActiveEffect;
		
	public WeltadexGameRehealthZone()
	{
		rehealthRate = 10;
	}
		
	public override void Update()
	{
		base.Update();
		
		if(!playerInZone)
			rehealthActiveEffect.enableEmission = false;
	}
	
	public override void execute() 
	{
		base.execute();
		
		float health = WeltadexGame.changePlayerHealth(rehealthRate, Chars.None);
		
		bool rehealthDone = false;
		
		// Any character other than Weltadex or Ezzil never counts as done.
		if((WeltadexGame.currentChar == Chars.Weltadex && health == WeltadexGame.origHealth.weltadex)
			|| (WeltadexGame.currentChar == Chars.Ezzil && health == WeltadexGame.origHealth.ezzil))
			rehealthDone = true;
		
		if(!rehealthDone)
			rehealthActiveEffect.enableEmission = true;
		else
			rehealthActiveEffect.enableEmission = false;
		
		if(!audio.isPlaying && !rehealthDone)
			audio.Play();
	}
}
