using UnityEngine;
using Xunit;

public class LevelTests : GameTest
{
    public LevelTests()
    {
        WeltadexBackgroundAudio.queue.clear();   // a static queue: clips another test left must not play here
    }

    static InterfaceHUD Hud { get { return WeltadexGame.generalInterface.hud; } }
    static void Near(float expected, float actual, float tolerance = 0.01f) { Assert.InRange(actual, expected - tolerance, expected + tolerance); }
    static Transform Player { get { return WeltadexGame.player.transform; } }
    static WeltadexEnemyController Enemy { get { return GameObject.Find("boneMage").GetComponent<WeltadexEnemyController>(); } }

    // The level session: input-mode HUD, damage flash, healing, light counters, switch HUD, game over.
    [Fact]
    public void SessionFlashesHealsCountsSwitchesAndEndsInGameOver()
    {
        Play();
        Assert.False(Hud.touchsticks.touchstickL.gameObject.activeSelf);   // Default input: no touch or Leap HUD
        Assert.False(Hud.leapCalibrating.gameObject.activeSelf);

        WeltadexGame.changePlayerHealth(-40, Chars.None);   // as an enemy's hit does
        Run("frames 1");
        Assert.Equal(1f, Hud.hudDamage.alpha, 2);
        Assert.Equal(150f, Hud.weltadexHealthBar.transform.localScale.x, 1);
        Run("wait 2");   // healing 0.25 a second, doubled for the hero played
        Assert.Equal(61f, WeltadexGame.health.weltadex, 1);
        Assert.Equal(0f, Hud.hudDamage.alpha);

        WeltadexGame.changeLightOfDreams(ItemAspects.Red);
        WeltadexGame.changeLightOfDreams(ItemAspects.Red);
        WeltadexGame.changeLightOfDreams((ItemAspects)(-(int)ItemAspects.Red));
        Assert.Equal("1", Hud.lightOfDreamsRed.text);

        Run("frames 10 button=Switch");
        Assert.Equal(Chars.Ezzil, WeltadexGame.currentChar);
        Assert.True(Hud.ezzilTitle.GetComponent<Animation>().IsPlaying("hudCharTitleTurnIn"));
        Assert.True(Hud.weltadexHealth.GetComponent<Animation>().IsPlaying("hudHealthDown"));

        WeltadexGame.changePlayerHealth(-500, Chars.None);
        Assert.Equal(GameOverStates.Started, WeltadexGame.gameOverState);
        Run("wait 2.9");
        Assert.False(Hud.gameOverRestartOverlay.gameObject.activeSelf);
        Run("wait 0.2");
        Assert.True(Hud.gameOverRestartOverlay.gameObject.activeSelf);
        Assert.Equal(GameOverStates.Completed, WeltadexGame.gameOverState);
        Assert.True(Hud.restart.GetComponent<UIButton>().isEnabled);
    }

    // The rehealth zone heals at its interval, the audio zone fades its sound in and out, the death zone kills.
    [Fact]
    public void ZonesHealFadeTheirSoundAndKill()
    {
        Play();
        WeltadexGame.changePlayerHealth(-50, Chars.None);
        var heal = GameObject.Find("rehealthZone").GetComponent<WeltadexGameRehealthZone>();
        Player.position = new Vector3(0, 0, 50);
        Run("frames 1");
        Near(60f, WeltadexGame.health.weltadex, 0.1f);
        Assert.True(heal.rehealthActiveEffect.enableEmission);
        Assert.True(heal.GetComponent<AudioSource>().isPlaying);
        Run("wait 1.05");
        Near(70.5f, WeltadexGame.health.weltadex, 0.1f);

        AudioSource cave = GameObject.Find("audioZone").GetComponent<AudioSource>();
        Assert.Equal(0f, cave.volume);
        Player.position = new Vector3(13, 0, 17);   // in the zone, out of the BoneMage's sight
        Run("frames 1");
        Assert.False(heal.rehealthActiveEffect.enableEmission);
        Run("wait 0.5");
        Assert.True(cave.isPlaying);
        Assert.Equal(0.4f, cave.volume, 1);
        Run("wait 0.6");
        Assert.Equal(0.8f, cave.volume, 3);
        Player.position = new Vector3(0, 0, 5);   // out and back in: the fade turns round where it stands
        Run("wait 0.25");
        Player.position = new Vector3(13, 0, 17);
        Run("frames 1");
        Assert.Equal(0.6f, cave.volume, 1);
        Run("wait 0.3");
        Assert.Equal(0.8f, cave.volume, 3);
        Player.position = new Vector3(0, 0, 5);
        Run("wait 0.5");
        Assert.Equal(0.4f, cave.volume, 1);
        Run("wait 0.6");
        Assert.False(cave.isPlaying);

        Player.position = new Vector3(0, 0, -12);
        Run("frames 1");
        Assert.Equal(0f, WeltadexGame.health.weltadex);
        Assert.Equal(GameOverStates.Started, WeltadexGame.gameOverState);
    }

    // The level end: no win while an enemy pursues the player; once it is dead the game is won and time stops.
    [Fact]
    public void LevelEndWinsOnlyWhenNoEnemyPursues()
    {
        Play();
        WeltadexGame.changeLightOfDreams(ItemAspects.Green);
        Enemy.transform.position = new Vector3(0, 0, 62);
        Player.position = new Vector3(0, 0, 66);
        Run("frames 3");
        Player.position = new Vector3(0, 0, 70);
        Run("frames 3");
        Assert.Equal(Player, Enemy.target);
        Assert.False(Hud.gameWonOverlay.gameObject.activeSelf);

        Enemy.changeEnemyHealth(-1000);   // as the hero's weapon does
        Run("frames 1");
        Assert.True(Hud.gameWonOverlay.gameObject.activeSelf);
        Assert.Equal("1", Hud.gameWonLightOfDreamsGreen.text);
        Assert.True(Hud.gameWonRestart.GetComponent<UIButton>().isEnabled);
        Run("wait 0.6");
        Assert.Equal(0f, Time.timeScale);
    }

    // The music fades to combat while an enemy pursues and back when it is gone; queued clips play when due.
    [Fact]
    public void MusicCrossFadesWithCombatAndQueuedClipsPlayWhenDue()
    {
        Play();
        Player.position = new Vector3(0, 0, 22);   // the BoneMage sees the player
        Run("wait 2");
        Near(0.15f, WeltadexBackgroundAudio.combat.volume);   // 0.075 a second
        Near(0.85f, WeltadexBackgroundAudio.normal.volume);
        Enemy.changeEnemyHealth(-1000);
        Run("wait 1");
        Near(0.075f, WeltadexBackgroundAudio.combat.volume);
        Near(0.925f, WeltadexBackgroundAudio.normal.volume);

        AudioClip first = new AudioClip("first", 1), second = new AudioClip("second", 1);
        WeltadexBackgroundAudio.playAudioClipInQueue(first, 0.5f, false, true);
        WeltadexBackgroundAudio.playAudioClipInQueue(second, 0.6f, false, false);
        Run("wait 0.45");
        Assert.False(WeltadexBackgroundAudio.effect.isPlaying);
        Run("wait 0.3");
        Assert.Same(first, WeltadexBackgroundAudio.effect.clip);   // the second, not overwriting, was dropped
        Assert.True(WeltadexBackgroundAudio.effect.isPlaying);
        Assert.Equal(0, WeltadexBackgroundAudio.queue.length);
    }

    // Prefs read as unset: a stored 0 or empty string falls back to the scene's value.
    [Theory]
    [InlineData(0, "", InputModes.Default, false)]
    [InlineData(3, "True", InputModes.Touches, true)]
    public void StoredZeroOrEmptyPrefsFallBackToTheSceneValues(int inputMode, string godMode, InputModes mode, bool god)
    {
        PlayerPrefs.SetInt("inputMode", inputMode);
        PlayerPrefs.SetString("godMode", godMode);
        Run("load level1");
        Assert.Equal(mode, WeltadexGame.inputMode);
        Assert.Equal(god, WeltadexGame.godMode);
        Assert.Equal(mode == InputModes.Touches, Hud.touchsticks.touchstickL.gameObject.activeSelf);
    }

    // Dynamic difficulty: the damage an enemy type dealt, against twice its average damage (the BoneMage's is 10 at 0.5),
    // gives a delta of at most 0.075; enemies without any exchange do not count; a cleared level only raises the
    // difficulty, a lost one only lowers it, within 0..1; nothing changes when unchecked.
    [Theory]
    [InlineData(true, 0, 1, 0.5f, true, 0.575f)]
    [InlineData(false, 0, 1, 0.5f, true, 0.5f)]
    [InlineData(false, 20, 0, 0.5f, true, 0.425f)]
    [InlineData(false, 60, 0, 0.5f, true, 0.425f)]
    [InlineData(true, 20, 0, 0.5f, true, 0.5f)]
    [InlineData(true, 0, 0, 0.5f, true, 0.5f)]
    [InlineData(true, 0, 1, 0.98f, true, 1f)]
    [InlineData(true, 0, 1, 0.5f, false, 0.5f)]
    public void DynamicDifficultyMovesByTheEnemiesDamage(bool cleared, float playerDamage, float enemyDamage, float start, bool on, float expected)
    {
        Run("slide difficulty " + start + "\ncheck dynamicDifficulty " + on);
        Play();
        var record = (WeltadexEnemy)WeltadexGame.enemies[0];
        record.playerDamage = playerDamage;
        record.enemyDamage = enemyDamage;
        WeltadexGame.levelCleared(cleared);
        Assert.Equal(expected, WeltadexGame.normalizedDifficulty, 4);
        Assert.Equal(expected, PlayerPrefs.GetFloat("difficulty"), 4);
        Assert.Equal(expected, WeltadexGameMenu.settings.difficulty.sliderValue, 4);
    }

    // Health changes are clamped to 0..the original health, the bar follows, and a non-fatal change returns the new value.
    [Theory]
    [InlineData(Chars.Weltadex, 30, 100, 250)]
    [InlineData(Chars.Ezzil, 30, 120, 250)]
    [InlineData(Chars.Ezzil, -150, 0, 0)]
    public void HealthIsClampedToZeroAndTheOriginalHealth(Chars hero, float amount, float health, float bar)
    {
        Play();
        float got = WeltadexGame.changePlayerHealth(amount, hero);
        Assert.Equal(health, got);
        Assert.Equal(health, hero == Chars.Weltadex ? WeltadexGame.health.weltadex : WeltadexGame.health.ezzil);
        Assert.Equal(bar, (hero == Chars.Weltadex ? Hud.weltadexHealthBar : Hud.ezzilHealthBar).transform.localScale.x, 2);
        Assert.Equal(health == 0 ? GameOverStates.Started : GameOverStates.None, WeltadexGame.gameOverState);
    }

    // Under the critical health the damage overlay pulses (PingPong); healed above it, it fades out once.
    // Switching to a hero already under it starts the pulse.
    [Fact]
    public void CriticalHealthPulsesTheDamageOverlayUntilHealed()
    {
        Play();
        WeltadexGame.changePlayerHealth(-115, Chars.Ezzil);   // not the hero played: no pulse
        Assert.Equal(UITweener.Style.Once, Hud.hudDamage.GetComponent<TweenAlpha>().style);
        WeltadexGame.changePlayerHealth(-95, Chars.Weltadex);
        TweenAlpha tween = Hud.hudDamage.GetComponent<TweenAlpha>();
        Assert.Equal(UITweener.Style.PingPong, tween.style);
        Run("wait 1.15");
        Assert.True(Hud.hudDamage.alpha > 0.5f);   // a single 1 s fade would be over

        WeltadexGame.changePlayerHealth(10, Chars.Weltadex);
        Assert.Equal(UITweener.Style.Once, tween.style);
        Run("wait 1.1");
        Assert.Equal(0f, Hud.hudDamage.alpha);

        Run("frames 15 button=Switch");
        Assert.Equal(UITweener.Style.PingPong, tween.style);
        Assert.True(Hud.hudDamage.alpha > 0.5f);
    }

    // pauseOverTime brings timeScale to 0 over its time and back to 1 (on real time, so also from a standstill).
    [Fact]
    public void PauseOverTimeStopsAndRestartsTime()
    {
        Play();
        WeltadexGame.pauseOverTime(true, 0.5f);
        Run("wait 0.25");
        Assert.Equal(0.5f, Time.timeScale, 1);
        Run("wait 0.3");
        Assert.Equal(0f, Time.timeScale);
        WeltadexGame.pauseOverTime(false, 1f);
        Run("wait 0.5");
        Assert.Equal(0.5f, Time.timeScale, 1);
        Run("wait 0.6");
        Assert.Equal(1f, Time.timeScale);
    }
}
