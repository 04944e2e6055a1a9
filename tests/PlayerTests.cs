// The player (WeltadexThirdPersonController with WeltadexPlayerAction, WeltadexReloadable,
// WeltadexProjectile, WeltadexBlastEffect, WeltadexWeapon) and the rules it rests on, played
// through the host's level as a user would. PlayingTest, the helpers of these tests and of
// EnemyTests and InputTests, is here too.
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using Xunit;

/// <summary>
/// A level test: the game's log lines are kept in logs, random numbers repeat, and the gesture
/// flags and the left-hand calibration, which are statics that outlive a scene (Unity would start
/// a fresh process), start cleared.
/// </summary>
public abstract class PlayingTest : GameTest, System.IDisposable
{
    /// <summary>
    /// The log sink in place before the test, kept so that Dispose can put it back.
    /// </summary>
    readonly System.Action<string> log = Engine.log;
    protected readonly List<string> logs = new List<string>();

    protected PlayingTest()
    {
        Engine.log = logs.Add;
        // A fixed seed makes the random draws repeat in every run.
        UnityEngine.Random.seed = 7;
        // Every enum value is reset, so a gesture left flagged by an earlier test cannot fire
        // here.
        foreach (TouchGestures g in System.Enum.GetValues(typeof(TouchGestures))) WeltadexTouchActionBoard.ResetGesture(g);
        foreach (TouchlessGestures g in System.Enum.GetValues(typeof(TouchlessGestures))) WeltadexTouchlessActionBoard.ResetGesture(g);
        WeltadexTouchlessActionBoard.leftHandCalibrationState = LeftHandCalibrationState.None;
    }

    /// <summary>
    /// Restores the log sink, then calls the inherited Dispose. An explicit implementation cannot
    /// be called by its own name, so that call reaches the base class.
    /// </summary>
    void System.IDisposable.Dispose()
    {
        Engine.log = log;
        Dispose();
    }

    protected static Vector3 PlayerPos { get { return WeltadexGame.player.transform.position; } }
    /// <summary>
    /// The BoneMage is taken as the first entry of WeltadexGame.enemies.
    /// </summary>
    protected static WeltadexEnemy BoneMage { get { return (WeltadexEnemy)WeltadexGame.enemies[0]; } }

    /// <summary>Runs frames one by one and returns the host's status lines of them all.</summary>
    protected static string Watch(int frames)
    {
        var sb = new StringBuilder();
        for (int i = 0; i < frames; i++)
        {
            Host.Frame();
            // Status lines are joined with newlines, so a single Contains finds a state reached in
            // any frame.
            sb.Append(Host.Status()).Append('\n');
        }
        return sb.ToString();
    }

    /// <summary>Presses a button until the hero starts the action (he may be busy being hit).</summary>
    protected static bool Press(string button, string state)
    {
        // At most five tries of one press plus 25 watched frames, about 130 frames, before
        // returning false.
        for (int i = 0; i < 5; i++)
        {
            Run("frames 1 button=" + button);
            if (Watch(25).Contains(state)) return true;
        }
        return false;
    }

    /// <summary>The highest the hero gets in some frames.</summary>
    protected static float Highest(int frames)
    {
        // Starts at 0, so a position below ground never counts and the result is at least 0.
        float top = 0;
        for (int i = 0; i < frames; i++)
        {
            Host.Frame();
            top = Mathf.Max(top, PlayerPos.y);
        }
        return top;
    }
}

public class PlayerTests : PlayingTest
{
    [Fact]
    public void TheHeroWalksJumpsAndHitsTheBoneMage()
    {
        Play();
        Run("frames 30 Horizontal=1");
        Assert.True(PlayerPos.x > 2, "right of the camera: " + PlayerPos);
        Assert.InRange(PlayerPos.z, -0.1f, 0.1f);

        Run("frames 1 button=Jump");
        // A jump peaks between 1.5 and 2.5 and lands back at exactly 0.
        Assert.InRange(Highest(60), 1.5f, 2.5f);
        Assert.Equal(0, PlayerPos.y);

        // 200 frames forward bring the hero to the BoneMage, and the wait lets both settle before
        // the hit.
        Run("frames 200 Vertical=1\nwait 2");
        WeltadexEnemyController enemy = BoneMage.controller;
        Assert.Equal(30, enemy.health);
        Run("frames 1 button=Attack1\nframes 20");
        // One Attack1 takes between 10 and 20 from the BoneMage's 30.
        Assert.InRange(enemy.health, 30 - 20, 30 - 10);
        // Only the hero in play, Weltadex, has recorded weapon points.
        Assert.NotEmpty(WeltadexGame.playerController.weltadex.gameObj.GetComponentInChildren<WeltadexWeapon>().points);
        Assert.Empty(WeltadexGame.playerController.ezzil.gameObj.GetComponentInChildren<WeltadexWeapon>().points);

        Run("frames 30 Horizontal=1");
        float x = PlayerPos.x;
        Run("frames 60 Horizontal=-1");
        Assert.True(PlayerPos.x < x - 2, "turned round and walked back: " + PlayerPos);
        Assert.Equal(0, PlayerPos.y);
    }

    [Fact]
    public void TheAttackSensorGrowsToReachABoneMageBeyondItsRestingBox()
    {
        Play();
        WeltadexEnemyController enemy = BoneMage.controller;
        // The BoneMage stops 2.6 away, so only a sensor that grows beyond its resting box can
        // reach it.
        enemy.endReachedDistance = 2.6f;
        Run("frames 200 Vertical=1\nwait 3");
        Assert.InRange(Vector3.Distance(enemy.transform.position, PlayerPos), 2.5f, 2.6f);
        BoxCollider box = GameObject.Find("attackHitSensor").GetComponent<BoxCollider>();
        float front = 0;
        // Up to five attacks, stopping at the first hit. Each attack is watched for 25 frames
        // while the largest z of the box centre is kept.
        for (int i = 0; i < 5 && enemy.health == 30; i++)
        {
            Run("frames 1 button=Attack1");
            for (int frame = 0; frame < 25; frame++) { Host.Frame(); front = Mathf.Max(front, box.center.z); }
        }
        Assert.True(enemy.health < 30);
        Assert.True(front > 1.3f, "the box grows away from the hero: its centre reached " + front);
        // After the attacks, the box is back at its resting centre of 1.2.
        Assert.Equal(1.2f, box.center.z);
    }

    [Theory]
    [InlineData("Attack3 Attack1 Attack2", 25, true)]
    [InlineData("Attack3 Attack1 Attack2", 130, false)]
    [InlineData("Attack1 Attack3 Attack2", 25, false)]
    [InlineData("Attack3 Attack3 Attack1 Attack2", 25, true)]
    public void TheComboFollowsThreeOneTwoWithinTwoSecondsEach(string buttons, int gap, bool combo)
    {
        Play();
        string seen = "";
        foreach (string button in buttons.Split(' '))
        {
            Run("frames 1 button=" + button);
            // The press frame plus gap-1 watched frames puts gap frames between presses. At 60
            // frames a second, 25 is about 0.4 s and 130 about 2.2 s, past the two-second limit.
            seen += Watch(gap - 1);
        }
        seen += Watch(60);
        Assert.Contains("layerUpperBody.attack2", seen);
        // Attack2 always plays, and only the combo depends on order and timing. The leading extra
        // Attack3 still combos, so a stray press before the sequence does not spoil it.
        Assert.Equal(combo, seen.Contains("layerFull.combo1"));
    }

    [Fact]
    public void AnActionCaughtBehindDeathTimesOutWhileDeathHolds()
    {
        // Debug on makes the action timeouts appear in logs.
        Run("check debug true");
        Play();
        // Walking backwards brings a death within 150 frames, and the loop stops at the first game
        // over.
        for (int i = 0; i < 150 && WeltadexGame.gameOverState == GameOverStates.None; i++) Run("frames 1 Vertical=-1");
        Assert.Equal(GameOverStates.Started, WeltadexGame.gameOverState);
        Vector3 at = PlayerPos;

        // At 0.6 s nothing has timed out. By 1.0 s the damage action has, while death holds and
        // forward input cannot move the hero.
        Run("wait 0.6");
        Assert.DoesNotContain(logs, l => l.Contains("timed out"));
        Run("wait 0.4\nframes 120 Vertical=1");
        Assert.Contains(logs, l => l.Contains("Action playerDamage timed out."));
        Assert.DoesNotContain(logs, l => l.Contains("Action playerDeath timed out."));
        Assert.Equal(at, PlayerPos);
        Assert.Contains("layerFull.death", Host.Status());
    }

    [Theory]
    [InlineData(false, "Spell1", "layerDefault.spell1Start", 5, "weltadexSpell(Clone)", 1)]
    [InlineData(true, "SpecialAttack1", "layerDefault.specialAttack1Start", 8, "ezzilBlast(Clone)", 3)]
    public void AMoveWaitsForItsReload(bool ezzil, string button, string state, float reloadTime, string effect, int effects)
    {
        Play();
        // Switches to Ezzil first, and 40 frames let the switch finish.
        if (ezzil) Run("frames 1 button=Switch\nframes 40");
        InterfaceHUD hud = WeltadexGame.generalInterface.hud;
        UISprite fill = ezzil ? hud.ezzilSpecialAttack : hud.weltadexSpell;
        Transform temp = GameObject.Find("/temp").transform;
        // Counts the move's effects among the children of /temp by name.
        System.Func<int> count = () => { int n = 0; foreach (Transform t in temp) if (t.name == effect) n++; return n; };

        Run("frames 1 button=" + button);
        Assert.Contains(state, Watch(40));
        Assert.Equal(effects, count());
        // Just after the move, the reload fill is nearly empty.
        Assert.InRange(fill.fillAmount, 0.01f, 0.2f);

        // A second press during the reload must not start the move again.
        Run("frames 1 button=" + button);
        Assert.DoesNotContain(state, Watch(40));

        // After the full reload time, the effects are gone and the fill is full, so the move
        // starts again.
        Run("wait " + reloadTime);
        Assert.Equal(0, count());
        Assert.Equal(1, fill.fillAmount);
        Run("frames 1 button=" + button);
        Assert.Contains(state, Watch(40));
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void TheSpellHurtsWhatItHitsAndIsRemoved(bool autoAim)
    {
        Run("check autoAim " + autoAim);
        Play();
        WeltadexEnemyController enemy = BoneMage.controller;
        // A small sideways input turns the hero slightly before the spell, and without auto aim
        // the spell then misses.
        Run("frames 60 Vertical=1\nframes 3 Horizontal=0.15 Vertical=1\nframes 10\nframes 1 button=Spell1");
        int shown = -1, gone = -1, hit = -1;
        for (int frame = 0; frame < 180 && gone < 0; frame++)
        {
            Host.Frame();
            // A GameObject converts to false when Find returns null, so flying is false while no
            // spell is in /temp.
            bool flying = GameObject.Find("/temp/weltadexSpell(Clone)");
            if (flying && shown < 0) shown = frame;
            if (!flying && shown >= 0) gone = frame;
            if (enemy.health < 30 && hit < 0) hit = frame;
        }
        Assert.True(shown >= 0 && gone > shown, "the projectile flew and was removed");
        if (autoAim)
        {
            // With auto aim, the spell disappears on the frame it hurts, taking 15 to 24.
            Assert.Equal(hit, gone);
            Assert.InRange(enemy.health, 30 - 24, 30 - 15);
        }
        else
        {
            Assert.Equal(-1, hit);
            // When it hits nothing, the spell is removed after about 120 frames, which is 2 s at
            // 60 frames a second.
            Assert.InRange(gone - shown, 118, 122);
        }
    }
}
