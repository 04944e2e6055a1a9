/*
 * Drives one enemy through its life. Start scales its damage and health by the game difficulty,
 * copies its attack settings into the RAIN agent's action context, builds its floating GUI and
 * leaves it inactive. Each frame, Update does path following, sight checks and animation only
 * while the player is within the activation radius. A knockback vector from applyImpactFrom takes
 * over movement until it fades. Damage through changeEnemyHealth wakes the enemy, forces pursuit
 * and updates the health bar. At zero health die sets charDeath, which stops all further Update
 * work, and destroys the enemy after a delay.
 */
using System;
using UnityEngine;
using RAIN.Core;
using RAIN.Action;
using Pathfinding;
using Boo.Lang.Runtime;

[Serializable]
[RequireComponent(typeof(Seeker))]
public class WeltadexEnemyController : LizzEAIPath
{
	/// <summary>
	/// Only the BoneMage value turns on the spell checks in Update.
	/// </summary>
	public WeltadexEnemyType type;

	/// <summary>
	/// Distance in world units that checkPlayerDistance compares against; it is also drawn as a
	/// gizmo sphere.
	/// </summary>
	public int gameplayActivationRadius = 40;
	public GameObject[] gameplayActivationObjects;
	/// <summary>
	/// activateGameplay casts each entry to MonoBehaviour, so every entry must be one or the cast
	/// throws.
	/// </summary>
	public Component[] gameplayActivationComponents;
	
	public bool debugRVOController = true;
	
	public WeltadexEzzilPathfindingProperties pathfindingForChars;
	
	public EnemyActionProperties actions;
	public DropItemsProperties dropItems;
	
	public float health = 30f;
	
	/// <summary>
	/// Health after the difficulty scaling. It is the clamp ceiling for healing and the full length
	/// of the health bar.
	/// </summary>
	private float originHealth;
	
	public Vector3 healthBarOffset = Vector3.up;
 	public GameplayGUI gameplayGUI;

 	public CharAudioSources audioSources;
 	public EnemyAudioClipReferences sounds;
 	
	internal bool gameplayActivated;
	internal WeltadexEnemy weltadexEnemy;
	
	private Animator currentAnimator;
	
	private RAINAgent rain;
	private Chars lastCurrentChar;

	/// <summary>
	/// Knockback velocity. While its magnitude is above 0.1, performImpact moves the enemy and
	/// Update skips everything else.
	/// </summary>
	private Vector3 impact = Vector3.zero;

	private float charSpeed;
	/// <summary>
	/// Stays zero while alive. Any positive value, set by die or through setParameterVar, stops
	/// Update.
	/// </summary>
	private int charDeath;
	private int charDamage;
	private int charAttack;
	private int charCombo;
	private int charSpell;
	private int charSpecialAttack;
	private bool charJump;
	/// <summary>
	/// Cooldown in seconds. Update counts it down; performSpell only fires at zero or below and
	/// then resets it.
	/// </summary>
	private float nextSpell1In;
	private float nextSpell2In;

	public override void Start()
	{
		base.Start();
		
		// Each damage bound is multiplied by the factor map gives for the normalized difficulty
		// over the difficultyDamageFactor range. The int cast then truncates, so 7 × 1.3 = 9.1
		// becomes 9.
		actions.damageMin = (int) (actions.damageMin * WeltadexUtils.map(WeltadexGame.normalizedDifficulty, 0, 1, WeltadexGame.difficultyDamageFactor.min, WeltadexGame.difficultyDamageFactor.max));
		actions.damageMax = (int) (actions.damageMax * WeltadexUtils.map(WeltadexGame.normalizedDifficulty, 0, 1, WeltadexGame.difficultyDamageFactor.min, WeltadexGame.difficultyDamageFactor.max));
		
		actions.spell1DamageMin = (int) (actions.spell1DamageMin * WeltadexUtils.map(WeltadexGame.normalizedDifficulty, 0, 1, WeltadexGame.difficultyDamageFactor.min, WeltadexGame.difficultyDamageFactor.max));
		actions.spell1DamageMax = (int) (actions.spell1DamageMax * WeltadexUtils.map(WeltadexGame.normalizedDifficulty, 0, 1, WeltadexGame.difficultyDamageFactor.min, WeltadexGame.difficultyDamageFactor.max));

		actions.spell2DamageMin = (int) (actions.spell2DamageMin * WeltadexUtils.map(WeltadexGame.normalizedDifficulty, 0, 1, WeltadexGame.difficultyDamageFactor.min, WeltadexGame.difficultyDamageFactor.max));
		actions.spell2DamageMax = (int) (actions.spell2DamageMax * WeltadexUtils.map(WeltadexGame.normalizedDifficulty, 0, 1, WeltadexGame.difficultyDamageFactor.min, WeltadexGame.difficultyDamageFactor.max));
			
		// Health gets the same kind of scaling from the health factor range but stays a float.
		health *= WeltadexUtils.map(WeltadexGame.normalizedDifficulty, 0, 1, WeltadexGame.difficultyHealthFactor.min, WeltadexGame.difficultyHealthFactor.max);
		
		// Taken after scaling, so the clamp and the health bar work from the scaled value.
		originHealth = health;

		currentAnimator = (Animator) GetComponentInChildren(typeof(Animator));
		
		currentAnimator.SetLayerWeight(0,1);
		currentAnimator.SetLayerWeight(1,1);
		currentAnimator.SetLayerWeight(2,1);
		
    	rain = (RAINAgent) GetComponentInChildren(typeof(RAINAgent));

        // These come after the scaling above, so the agent gets the difficulty-adjusted damage
        // bounds.
        rain.Agent.actionContext.SetContextItem("attackAniCount", actions.attackAniCount);
        rain.Agent.actionContext.SetContextItem("damageAniTime", actions.damageAniTime);
        rain.Agent.actionContext.SetContextItem("damageFreezeTime", actions.damageFreezeTime);
		rain.Agent.actionContext.SetContextItem("damageMin", actions.damageMin);
		rain.Agent.actionContext.SetContextItem("damageMax", actions.damageMax);
        rain.Agent.actionContext.SetContextItem("waitBetweenAttacks", actions.waitBetweenAttacks);
        rain.Agent.actionContext.SetContextItem("waitBeforeHitDetection", actions.waitBeforeHitDetection);
        
        setForwardEndDist();
        
        // Must run before activateGameplay(false), which hides the GUI by going through
        // objectInstances.
        addGameplayGUIObjects();
        
        activateGameplay(false);
        
        WeltadexGame.setEnemy(this, false);
	}

	public override void Update()
	{
		// Dead enemies do nothing. A living enemy with knockback left spends the frame on
		// performImpact, which skips pathfinding and also the distance check.
		if (charDeath <= 0 && !performImpact())
		{
	        if (gameplayActivated)
	        {
	        	base.Update();
	        	
		        // A sight check that is not forced sets or clears the pursuit target from the
		        // sensor.
		        checkPlayerSight(false);
		        
		        setForwardEndDist();
		        
		        setParameter("charSpeed", currentSpeed);
		        
		        if (currentAnimator.GetFloat("charStep") > 0.8f)
		        {
					playAudioClip(sounds.steps[UnityEngine.Random.Range(0, sounds.steps.Length)], audioSources.movement);
		        }
		        // The animation curve above 0.8 marks the cast moment. performSpell's cooldown
		        // stops a curve that stays high from firing every frame.
		        if (type == WeltadexEnemyType.BoneMage && currentAnimator.GetFloat("charSpell1Fire") > 0.8f)
		        {
		        	performSpell(1);
		        }
		        
				if (nextSpell1In > 0) nextSpell1In -= Time.deltaTime;
				 
		        if (type == WeltadexEnemyType.BoneMage && currentAnimator.GetFloat("charSpell2Fire") > 0.8f)
		        {
		        	performSpell(2);
		        }
		        
				if (nextSpell2In > 0) nextSpell2In -= Time.deltaTime;
			}
			else if (!IsGrounded())
			{
				base.Update();
			}
	      	
	      	// Runs whether the enemy is active or not. Apart from taking damage, it is what wakes
	      	// an enemy up.
	      	checkPlayerDistance();
		}
	}
	
   	public override void OnDrawGizmos()
	{
		Gizmos.DrawWireSphere(transform.position, gameplayActivationRadius);
		
		if (debugRVOController && GetComponent(typeof(RVOController)))
		{
			RVOController rvoController = (RVOController) GetComponent(typeof(RVOController));
			
			Gizmos.color = Color.magenta;
			// The box is 1.75 times the RVO radius wide and deep and as tall as its height,
			// centred on the controller's centre offset.
			Gizmos.DrawWireCube(transform.position + rvoController.center, new Vector3(rvoController.radius * 1.75f, rvoController.height, rvoController.radius * 1.75f));
		}
	}
	
	public override void setForwardEndDist()
	{
		// Re-read pathfinding settings only when the active hero changes. Weltadex has its own
		// values; every other character uses the ezzil set.
		if (lastCurrentChar == Chars.None || lastCurrentChar != WeltadexGame.currentChar)
		{
			lastCurrentChar = WeltadexGame.currentChar;
			
			if (lastCurrentChar == Chars.Weltadex)
			{
				forwardLook = pathfindingForChars.weltadex.forwardLook;
				endReachedDistance = pathfindingForChars.weltadex.endReachedDist;
			}
			else
			{
				forwardLook = pathfindingForChars.ezzil.forwardLook;
				endReachedDistance = pathfindingForChars.ezzil.endReachedDist;
			}
		}
	}

   	public override void addGameplayGUIObjects()
	{
		// One instance per prefab at the same index. activateGUI and die go through this array.
		gameplayGUI.objectInstances = new GameObject[gameplayGUI.objects.Length];
       	
		for (int x = 0; x < gameplayGUI.objects.Length; x++)
		{
			GameObject _gameplayGUIObject = gameplayGUI.objects[x];
			GameObject _gameplayGUIObjectCopy = (GameObject) GameObject.Instantiate(_gameplayGUIObject, Vector3.zero, Quaternion.identity);
			
			WeltadexGame.addToGameplayPanel(_gameplayGUIObjectCopy);
			
			_gameplayGUIObjectCopy.transform.localScale = Vector3.one;
			
			gameplayGUI.objectInstances[x] = _gameplayGUIObjectCopy;
			
			// The copy follows attachPoint, placed with the main camera and drawn by the gameplay
			// UI camera.
			UIFollowTarget uiFollowTarget = (UIFollowTarget) _gameplayGUIObjectCopy.GetComponent(typeof(UIFollowTarget));
			if (uiFollowTarget)
			{
				uiFollowTarget.target = gameplayGUI.attachPoint;
				uiFollowTarget.gameCamera = Camera.main;
				uiFollowTarget.uiCamera = WeltadexGame.generalInterface.gameplay.camera;
			}
			
			// The health bar is found by prefab name. If both names appear, the later entry wins.
			if (_gameplayGUIObject.name == "enemyHealth" || _gameplayGUIObject.name == "enemyChampionHealth")
			{
				gameplayGUI.health = (WeltadexGameplayGUIHealthBar) _gameplayGUIObjectCopy.GetComponent(typeof(WeltadexGameplayGUIHealthBar));
				gameplayGUI.health.slider.transform.localPosition = healthBarOffset;
			}
		}
	}

   	public override void activateGUI(bool showGUI)
	{
		if (showGUI)
		{
			foreach(GameObject obj in gameplayGUI.objectInstances)
			{
				obj.SetActive(true);
			}
		}
		else
		{
			foreach(GameObject obj in gameplayGUI.objectInstances)
			{
				// The hide path skips entries that are already destroyed, such as after die.
				if (obj) obj.SetActive(false);
			}
		}
	}

   	public override void activateGameplay(bool activate)
	{
		gameplayActivated = activate;
		
		if (!activate)
		{
			activateGUI(false);
			
			// Clearing the target and search stops pursuit while the enemy is inactive.
			target = null;
			canSearch = false;
		}

		foreach (GameObject _gameObject in gameplayActivationObjects)
			_gameObject.SetActive(activate);
		
		foreach (Component _component in gameplayActivationComponents)
			((MonoBehaviour) _component).enabled = activate;
	}

   	public override void checkPlayerDistance()
	{
		// Strict less-than: with a radius of 40, a player at exactly 40 deactivates the enemy.
		// Activation repeats every frame in range; deactivation runs only once.
		if (WeltadexGame.player && Vector3.Distance(transform.position, WeltadexGame.player.transform.position) < gameplayActivationRadius)
		{
			activateGameplay(true);
		}
		else
		{
			if (gameplayActivated) activateGameplay(false);
		}
	}

	public override void checkPlayerSight(bool forcePlayerSight)
	{
		GameObject playerGameObject = null;
		
		// Without the sensor a warning is logged on every call, and a check that is not forced
		// treats the player as unseen.
		if (rain.Agent.GetSensor("sightSensor"))
		{
			playerGameObject = rain.Agent.GetSensor("sightSensor").GetSingleObjectWithAspect("playerSight");
		}
		else
		{
			WeltadexGame.warningLog("WeltadexEnemyController: No 'sightSensor' attached to " + gameObject.name);
		}
		
		if (!forcePlayerSight)
		{
			if (playerGameObject)
			{
				// The sighting voice plays only when a target is newly acquired, not while an
				// existing one is held.
				if (!target) playAudioClip(sounds.playerSightVoices[UnityEngine.Random.Range(0, sounds.playerSightVoices.Length)], audioSources.voice);
				
				target = playerGameObject.transform;
				canSearch = true;
				
				activateGUI(true);
			}
			else
			{
				target = null;
				canSearch = false;
				
				activateGUI(false);
			}
		}
		else
		{
			// A forced check targets the player directly and leaves the GUI as it is.
			target = WeltadexGame.player.transform;
			canSearch = true;
		}
	}
	
	public override void performSpell(int charSpell)
	{
    	if (charSpell == 1)
   		{
			if (nextSpell1In <= 0)
			{
				playAudioClip(sounds.spells[charSpell - 1], audioSources.effects);
				
				// Aim vector from the spawn point to the player, raised 1.2 units.
				Vector3 playerPos = WeltadexGame.player.transform.position - actions.spell1InstanciationTransform.position;
				playerPos.y += 1.2f;
				
				Quaternion rot = Quaternion.LookRotation(playerPos);
				
				GameObject spell1GameObject = (GameObject) UnityEngine.Object.Instantiate(actions.spell1Prefab, actions.spell1InstanciationTransform.position, rot);

				// Force along the normalized aim times the projectile's speed. Unity's integer
				// Random.Range excludes the max, so bounds 5 and 8 give 5, 6 or 7.
				spell1GameObject.rigidbody.AddForce(playerPos.normalized * ((WeltadexProjectile) spell1GameObject.GetComponent(typeof(WeltadexProjectile))).speed);
				((WeltadexProjectile) spell1GameObject.GetComponent(typeof(WeltadexProjectile))).damage = UnityEngine.Random.Range(actions.spell1DamageMin, actions.spell1DamageMax);

				nextSpell1In = 0.1f;
			}
       	}
       	else if (charSpell == 2)
       	{
			if (nextSpell2In <= 0)
			{
				playAudioClip(sounds.spells[charSpell - 1], audioSources.effects);
				
       			// The blast spawns with the enemy's own rotation and is not aimed at the player.
       			GameObject spell2GameObject = (GameObject) UnityEngine.Object.Instantiate(actions.spell2Prefab, actions.spell2InstanciationTransform.position, transform.rotation);
				((WeltadexBlast) spell2GameObject.GetComponent(typeof(WeltadexBlast))).damage = UnityEngine.Random.Range(actions.spell2DamageMin, actions.spell2DamageMax);

				nextSpell2In = 1.5f;
			}
        }
	}

	public override void applyImpactFrom(Vector3 impactFrom, float force)
	{
		  // The vector is not normalized, so a source 2 units away with force 5 gives magnitude
		  // 10. Each call replaces any impact still left.
		  impact = (transform.position - impactFrom) * force;
	}
	
	public override bool performImpact()
	{
		if (impact.magnitude > 0.1f)
		{
			controller.Move(impact * Time.deltaTime);
			// Each frame keeps (1 − 5·dt) of the impact; with dt 0.02, magnitude 10 becomes 9.
			impact = Vector3.Lerp(impact, Vector3.zero, 5 * Time.deltaTime);
			
			return true;
		}
		else
		{
			// Below the threshold the remainder is zeroed, so Update goes back to normal.
			impact = Vector3.zero;
			return false;
		}
	}

 	public override void changeEnemyHealth(float amount)
    {
		health += amount;
    	
		// Healing can't go above originHealth, and damage can't go below zero.
		health = Mathf.Clamp(health, 0, originHealth);
    	
		// A negative amount is damage. It wakes the enemy, records the damage it takes, picks a
		// random hurt animation from 1 to damageAniCount, and forces pursuit.
		if (amount < 0)
		{
			if (!gameplayActivated) activateGameplay(true);
			
			// amount is negative here, so subtracting it adds the damage taken.
			if (weltadexEnemy) weltadexEnemy.enemyDamage -= amount;
			
			rain.Agent.actionContext.SetContextItem("charDamage", UnityEngine.Random.Range(1, actions.damageAniCount + 1));
			
			checkPlayerSight(true);
		}

		// Maps health onto 0–1 for the bar; 15 of 30 shows half.
		gameplayGUI.health.sliderValue = WeltadexUtils.map(health, 0, originHealth, 0, 1);
		
    	WeltadexGame.debugLog("Enemy health: " + health);
    	
    	if (health <= 0) die();
    }
    
	public override void die()
	{
		// die disables the controller below, so a later die call drops nothing more.
		if (controller.enabled) drop();
		
		// A random death animation from 1 to deathAniCount. Being positive, it also stops Update.
		charDeath = UnityEngine.Random.Range(1, actions.deathAniCount + 1);
		rain.Agent.actionContext.SetContextItem("charDeath", charDeath);
		
		controller.enabled = false;
 		
 		activateGUI(false);
		
		foreach(GameObject _obj in gameplayGUI.objectInstances)
		{
			UnityEngine.Object.Destroy(_obj);
		}
		
		WeltadexGame.setEnemy(this, true);
		
		// Destroy is delayed 5 seconds, leaving time for the death animation.
		UnityEngine.Object.Destroy(gameObject, 5);
    }
    
	public override void drop()
	{
		// The +1 makes max inclusive, since integer Random.Range excludes its upper bound.
		int _count = UnityEngine.Random.Range(dropItems.count.min, dropItems.count.max + 1);
		
		for (var i = 0; i < _count; i++)
		{
			// Picks are uniform and independent, so the same aspect can drop more than once.
			ItemAspects _pickItem = dropItems.itemAspects[UnityEngine.Random.Range(0, dropItems.itemAspects.Length)];

			// The ItemAspects value serves as the index into WeltadexGame.gameItemTypes, so the two
			// orders must match. Items spawn 3 units above the enemy.
			GameObject _dropItem = (GameObject) Instantiate(WeltadexGame.gameItemTypes[(int)_pickItem], transform.position + Vector3.up * 3, Quaternion.identity);
			
			((IWeltadexGameItem) _dropItem.GetComponent(typeof(IWeltadexGameItem))).drop();
		}
	}
    
	public override void OnTargetReached()
	{}

   	public override void playAudioClip(AudioClip clip, AudioSource source, float delay, bool loop, bool overwrite)
	{
 		// Nothing plays in Slave coop mode. A source that is already playing is left alone unless
 		// overwrite is set.
 		if (clip && WeltadexGame.coopMode != CoopModes.Slave)
		{
			if (!source.isPlaying || overwrite)
			{
		    	source.clip = clip;
		    	source.loop = loop;
		    	source.PlayDelayed(delay);
			}
	    }
	    else
	    {
	    	// Only a missing clip is logged; a skip in Slave mode is silent.
	    	if (!clip) WeltadexGame.debugLog("SoundClip " + clip + " not available.");
	    }
	}
	
   	public override void playAudioClip(AudioClip clip, AudioSource source)
	{
		// No delay, no loop, and it interrupts whatever the source is playing.
		playAudioClip(clip, source, 0, false, true);
    }

   	public override void stopAudioSource(AudioSource source)
	{
		source.Stop();
    }

   	public override void setParameter(string parameterName, object parameterVal)
	{
    	// The field mirror is updated first; then the animator setter is chosen by the value's
    	// runtime type name.
    	setParameterVar(parameterName, parameterVal);

		if (currentAnimator)
		{
			string valType = parameterVal.GetType().Name;
			if (valType == "Single")
			{
		        currentAnimator.SetFloat(parameterName, RuntimeServices.UnboxSingle(parameterVal));
		    }
		    else if (valType == "Int32")
		    {
		        currentAnimator.SetInteger(parameterName, (int) parameterVal);
		    }
		    else if (valType == "Boolean")
		    {
		        currentAnimator.SetBool(parameterName, (bool) parameterVal);
		    }
		    else
		    {
		        print("default 3 " + parameterVal.GetType().Name);
		    }
		}
	}
	
	public override void setParameterVar(string parameterName, object parameterVal)
	{
    	// Unknown parameter names are ignored.
    	switch (parameterName)
    	{
	        case "charSpeed":
	        	charSpeed = RuntimeServices.UnboxSingle(parameterVal);
	        	break;
	
	        case "charDeath":
	        	charDeath = RuntimeServices.UnboxInt32(parameterVal);
	        	break;
	
	        case "charDamage":
	        	charDamage = RuntimeServices.UnboxInt32(parameterVal);
	        	break;
	
	        case "charAttack":
	        	charAttack = RuntimeServices.UnboxInt32(parameterVal);
	        	break;

			case "charCombo":
	        	charCombo = RuntimeServices.UnboxInt32(parameterVal);
	        	break;

	        case "charSpell":
	        	charSpell = RuntimeServices.UnboxInt32(parameterVal);
	        	break;

	        case "charSpecialAttack":
	        	charSpecialAttack = RuntimeServices.UnboxInt32(parameterVal);
	        	break;

	        case "charJump":
	        	charJump = RuntimeServices.UnboxBoolean(parameterVal);
	        	break;
    	}
	}

	public override bool IsGrounded()
	{
		return controller.isGrounded;
	}
	
	public override void Main()
	{}

}
