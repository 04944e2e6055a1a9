/*
 * Serializable settings groups for an enemy controller: pathfinding distances for Weltadex and
 * Ezzil, attack and spell tuning, voice and effect clip arrays, and item drop rules.
 */
using UnityEngine;

[System.Serializable]
public class PathfindingProperties
{
    public float forwardLook;
    public float endReachedDist;
    public PathfindingProperties() {
        this.forwardLook = 1.5f;
        this.endReachedDist = 1.1f;
    }
}
[System.Serializable]
public class WeltadexEzzilPathfindingProperties
{
    public PathfindingProperties weltadex;
    public PathfindingProperties ezzil;
}

[System.Serializable]
public class EnemyActionProperties
{
    public int attackAniCount = 2;
    public int deathAniCount = 2;
    public int damageAniCount = 2;
    public float damageAniTime = 0.4f;
    public float damageFreezeTime = 0.75f;
    public int damageMin = 7;
    /// <summary>
    /// WeltadexEnemy derives averageDamage from damageMin and damageMax, which gives 10 with the
    /// defaults.
    /// </summary>
    public int damageMax = 14;
    public float waitBetweenAttacks = 2f;
    public float waitBeforeHitDetection = 0.2f;
    public GameObject spell1Prefab;
    public Transform spell1InstanciationTransform;
    public int spell1DamageMin = 5;
    public int spell1DamageMax = 9;
    public GameObject spell2Prefab;
    public Transform spell2InstanciationTransform;
    public int spell2DamageMin = 5;
    public int spell2DamageMax = 9;
}
[System.Serializable]
public class EnemyAudioClipReferences
{
    /// <summary>
    /// The enemy audio actions index the attack, spell, damage and death voice arrays with
    /// one-based context values minus one, so clip number 1 is at index 0.
    /// </summary>
    public AudioClip[] attackVoices;
    public AudioClip[] spellVoices;
    public AudioClip[] damageVoices;
    public AudioClip[] deathVoices;
    public AudioClip[] playerSightVoices;
    public AudioClip[] steps;
    public AudioClip[] spells;
}
[System.Serializable]
public class DropItemsProperties
{
    public IntMinMax count;
    public ItemAspects[] itemAspects;
}
