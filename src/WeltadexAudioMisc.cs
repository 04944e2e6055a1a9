/*
 * Drives background music and one-off effect clips through static audio sources. On Start, a scene
 * instance copies its inspector sources into the statics. Each frame it cross-fades between the
 * normal and combat tracks, depending on whether any living, activated enemy targets the player.
 * It also plays queued effect clips whose delays have run out. Static methods let other code play
 * an effect clip now or queue it with a delay, and both routes end in the single effect source.
 */
using UnityEngine;

/// <summary>
/// Holds a pending effect request until its countdown runs out.
/// </summary>
[System.Serializable]
public class AudioClipInQueue
{
    public AudioClip clip;
    /// <summary>
    /// Seconds left before playback; each Update reduces it by the frame time.
    /// </summary>
    public float delay;
    public bool loop;
    public bool overwrite;
    public AudioClipInQueue(AudioClip _clip, float _delay, bool _loop, bool _overwrite) {
        this.clip = _clip;
        this.delay = _delay;
        this.loop = _loop;
        this.overwrite = _overwrite;
    }
}

[System.Serializable]
public class WeltadexBackgroundAudio : MonoBehaviour
{
    public static WeltadexBackgroundAudio controller;
    public static WeltadexBackgroundAudioType type;
    /// <summary>
    /// setStaticVars copies each underscore-prefixed inspector field into the matching static, so
    /// the statics stay null until Start has run.
    /// </summary>
    public WeltadexBackgroundAudioType _type;
    public static AudioSource normal;
    public AudioSource _normal;
    public static AudioSource combat;
    public AudioSource _combat;
    public static AudioSource effect;
    public AudioSource _effect;
    public float fadePerSecond = 0.075f;
    /// <summary>
    /// Shared by every instance. Entries leave the queue only when they are played.
    /// </summary>
    public static UnityScript.Lang.Array queue = new UnityScript.Lang.Array();
    public virtual void Start() {
        this.setStaticVars();
    }
    public virtual void setStaticVars() {
        WeltadexBackgroundAudio.controller = this;
        WeltadexBackgroundAudio.type = this._type;
        WeltadexBackgroundAudio.normal = this._normal;
        WeltadexBackgroundAudio.combat = this._combat;
        WeltadexBackgroundAudio.effect = this._effect;
    }
    public virtual void Update() {
        this.checkForPursueingEnemies();
        this.playAudioClipsInQueue();
    }
    public virtual void checkForPursueingEnemies() {
        // Normal is the default. One living, gameplay-activated enemy targeting the player is
        // enough to pick combat.
        WeltadexBackgroundAudioType newType = WeltadexBackgroundAudioType.Normal;
        foreach (WeltadexEnemy enemy in WeltadexGame.enemies) {
            if (!enemy.dead && enemy.controller.gameplayActivated && enemy.controller.target == WeltadexGame.player.transform) {
                newType = WeltadexBackgroundAudioType.Combat;
                break;
            }
        }
        this.fadeToType(newType);
    }
    /// <summary>
    /// Each volume moves by fadePerSecond times the frame time, so the default of 0.075 takes about
    /// 13.3 seconds to fade fully from 0 to 1.
    /// </summary>
    public virtual void fadeToType(WeltadexBackgroundAudioType newType) {
        switch (newType) {
            case WeltadexBackgroundAudioType.Normal:
                if (!(WeltadexBackgroundAudio.normal.volume >= 1)) {
                    WeltadexBackgroundAudio.normal.volume += this.fadePerSecond * WeltadexGameMenu.deltaTime;
                }
                if (!(WeltadexBackgroundAudio.combat.volume <= 0)) {
                    WeltadexBackgroundAudio.combat.volume -= this.fadePerSecond * WeltadexGameMenu.deltaTime;
                }
                // The static type changes only once the incoming track reaches full volume, so it
                // lags behind the requested type during a fade.
                if (WeltadexBackgroundAudio.normal.volume >= 1) {
                    WeltadexBackgroundAudio.type = newType;
                }
                break;
            case WeltadexBackgroundAudioType.Combat:
                if (!(WeltadexBackgroundAudio.combat.volume >= 1)) {
                    WeltadexBackgroundAudio.combat.volume += this.fadePerSecond * WeltadexGameMenu.deltaTime;
                }
                if (!(WeltadexBackgroundAudio.normal.volume <= 0)) {
                    WeltadexBackgroundAudio.normal.volume -= this.fadePerSecond * WeltadexGameMenu.deltaTime;
                }
                if (WeltadexBackgroundAudio.combat.volume >= 1) {
                    WeltadexBackgroundAudio.type = newType;
                }
                break;
        }
    }
    public virtual void playAudioClipsInQueue() {
        // Played entries are collected first and removed after the loop, because removing them
        // while enumerating the queue would invalidate the enumerator.
        var remove = new UnityScript.Lang.Array();
        foreach (AudioClipInQueue audioInQ in WeltadexBackgroundAudio.queue) {
            audioInQ.delay -= WeltadexGameMenu.deltaTime;
            if (audioInQ.delay <= 0) {
                // The leftover delay, which is zero or negative, is passed on as the playback
                // delay.
                WeltadexBackgroundAudio.playAudioClip(audioInQ.clip, audioInQ.delay, audioInQ.loop, audioInQ.overwrite);
                remove.push(audioInQ);
            }
        }
        foreach (AudioClipInQueue audioToRemove in remove) {
            WeltadexBackgroundAudio.queue.Remove(audioToRemove);
        }
    }
    public static void playAudioClipInQueue(AudioClip clip, float delay, bool loop, bool overwrite) {
        var acInQ = new AudioClipInQueue(clip, delay, loop, overwrite);
        WeltadexBackgroundAudio.queue.push(acInQ);
    }
    public static void playAudioClip(AudioClip clip, float delay, bool loop, bool overwrite) {
        // Nothing plays when coopMode is Slave, and a missing clip only logs. A clip that is
        // already playing is replaced only when overwrite is true.
        if (clip && WeltadexGame.coopMode != CoopModes.Slave) {
            if (!WeltadexBackgroundAudio.effect.isPlaying || overwrite == true) {
                WeltadexBackgroundAudio.effect.clip = clip;
                WeltadexBackgroundAudio.effect.loop = loop;
                WeltadexBackgroundAudio.effect.PlayDelayed(delay);
            }
        }
        else if (!clip) {
            WeltadexGame.debugLog("SoundClip " + clip + " not available.");
        }
    }
    public static void playAudioClip(AudioClip clip) {
        // Plays at once without looping and replaces any effect clip currently playing.
        WeltadexBackgroundAudio.playAudioClip(clip, 0, false, true);
    }
    public virtual void stopAudioSource(AudioSource source) {
        source.Stop();
    }
}
