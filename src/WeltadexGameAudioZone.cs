using System;
using UnityEngine;
using RAIN.Core;
using RAIN.Action;

/// <summary>
/// Audio zone that fades its AudioSource out over fadeTime seconds once the player leaves and back
/// in while the player stays inside.
/// </summary>
[Serializable]
public class WeltadexGameAudioZone : WeltadexGameZone 
{
	public float fadeTime;
	private float fade;
	private float origVolume;
		
	public WeltadexGameAudioZone()
	{
		fadeTime = 1;
	}
		
	/// <summary>
	/// With fadeTime above zero the source starts silent, so the first entry fades in from zero
	/// instead of starting at full volume.
	/// </summary>
	public override void Start()
	{
		base.Start();

		origVolume = audio.volume;
		
		if(fadeTime > 0)
			audio.volume = 0;

		resetFade();
	}
	
	public override void Update()
	{
		base.Update();
		
		if(!playerInZone && audio.isPlaying)
		{
			// fade counts down to 0 from the time left at the current volume (fadeTime at full
			// volume), so the mapped volume falls linearly, e.g. fadeTime 1 and origVolume 0.8 give
			// 0.4 halfway, and a fade-in cut short falls from where it stood.
			fade = Mathf.Clamp(WeltadexUtils.map(audio.volume, 0, origVolume, 0, fadeTime) - Time.deltaTime, 0, 100);
			audio.volume = Mathf.Clamp01(WeltadexUtils.map(fade, 0, fadeTime, 0, origVolume));
			
			// Stop only once fully silent, so the next entry fades in from silence over the full
			// fadeTime.
			if(audio.volume == 0)
			{
				audio.Stop();	

				resetFade();
			}
		}
		else if(playerInZone && audio.volume < origVolume)
		{
			fade = Mathf.Clamp(WeltadexUtils.map(audio.volume, origVolume, 0, 0, fadeTime) - Time.deltaTime, 0, 100);
			// Reversed range maps fade 0 to origVolume, so the volume rises as the countdown runs
			// down, from the current volume when a fade-out was cut short.
			audio.volume = Mathf.Clamp01(WeltadexUtils.map(fade, 0, fadeTime, origVolume, 0));
			
			if(audio.volume == origVolume)
				resetFade();
		}
	}
	
	public override void execute() 
	{
		base.execute();
			
		if(!audio.isPlaying)
			audio.Play();
	}
			
	public override void resetFade()
	{
		fade = fadeTime;
	}	
}
