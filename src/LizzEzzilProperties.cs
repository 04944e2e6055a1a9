/*
 * Holds a hero's serialized settings: its shape and movement values, its spell and special-attack
 * prefabs and spawn points, and nested tables for its sounds and damage ranges.
 */
using UnityEngine;

/// <summary>
/// Per-hero settings of WeltadexThirdPersonController. The sound arrays are indexed by action
/// number minus one.
/// </summary>
[System.Serializable]
public class LizzEzzilProperties
{
    public GameObject gameObj;
    public float centerY = 1;
    public float radius = 0.5f;
    public float height = 2;
    public float charSpeed = 6;
    public float jumpHeight = 2;
    public ParticleSystem switchEffect;
    public GameObject spellPrefab;
    public Transform spellInstanciationTransform;
    public GameObject specialAttackBlastEffect;
    public int specialAttackBlastEffectCount = 3;
    public Transform specialAttackInstanciationTransform;
    public float specialAttackForce = 1;
    public LizzEzzilSounds sounds;
    public LizzEzzilDamage damage;
}

[System.Serializable]
public class LizzEzzilSounds
{
    /// <summary>
    /// Action 1 plays steps[0], so each array needs at least as many clips as the highest action
    /// number it serves.
    /// </summary>
    public AudioClip[] steps;
    public AudioClip[] attacks;
    public AudioClip[] attackVoices;
    public AudioClip[] combos;
    public AudioClip[] comboVoices;
    public AudioClip[] spells;
    public AudioClip[] spellVoices;
    public AudioClip[] specialAttackVoices;
    public AudioClip[] damageVoices;
    public AudioClip death;
    public AudioClip collect;
    public AudioClip charSwitch;
    public AudioClip jumpTouchUp;
    public AudioClip jumpUpVoice;
    public AudioClip jumpTouchDown;
}

/// <summary>
/// Damage ranges are fed to an int Random.Range, which excludes the max.
/// </summary>
[System.Serializable]
public class LizzEzzilDamage
{
    /// <summary>
    /// With min 5 and max 10, attack damage falls between 5 and 9; a max equal to min gives min.
    /// </summary>
    public IntMinMax attack;
    public IntMinMax combo;
    public IntMinMax spell;
    public IntMinMax specialAttack;
}

/// <summary>
/// Each AudioSource plays one clip at a time, so separate sources let a voice line sound alongside
/// movement, effects and attacks.
/// </summary>
[System.Serializable]
public class CharAudioSources
{
    public AudioSource movement;
    public AudioSource voice;
    public AudioSource effects;
    public AudioSource attacks;
}
