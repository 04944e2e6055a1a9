// The BoneMage (WeltadexEnemyController on LizzEAIPath, its WeltadexEnemy record and the
// RAIN actions the host's behaviour tree runs) and the rules it rests on, played in the host's
// level: the BoneMage stands at z 30, wakes within 25 m and sees 12 m.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class EnemyTests : PlayingTest
{
    /// <summary>
    /// Straight-line distance, so it includes any height difference.
    /// </summary>
    static float Distance(WeltadexEnemyController enemy) { return Vector3.Distance(enemy.transform.position, PlayerPos); }

    /// <summary>The clips the BoneMage's voice has played (names), while Hits ran.</summary>
    readonly HashSet<string> voices = new HashSet<string>();

    /// <summary>
    /// Frames run one by one; for each frame that hurt the hero, what he lost (rounded) and how far
    /// the BoneMage stood (within its reach of 2.5 m a blow, further off a spell).
    /// </summary>
    List<(float damage, float distance)> Hits(int frames)
    {
        var hits = new List<(float, float)>();
        WeltadexEnemyController enemy = BoneMage.controller;
        for (int i = 0; i < frames; i++)
        {
            float before = WeltadexGame.health.weltadex;
            Host.Frame();
            float lost = before - WeltadexGame.health.weltadex;
            // Losses of 0.5 or less are not counted as hits. The rest are rounded, so blows can be
            // summed against the record's integers.
            if (lost > 0.5f) hits.Add(((float)System.Math.Round(lost), Distance(enemy)));
            // Added on every frame, and kept across calls within one test.
            if (enemy.audioSources.voice.clip) voices.Add(enemy.audioSources.voice.clip.name);
        }
        return hits;
    }

    [Fact]
    public void TheBoneMageWakesNearTheHeroThenSeesPursuesAndHitsHim()
    {
        Play();
        WeltadexEnemyController enemy = BoneMage.controller;
        // 45 frames forward: still outside the 25 m waking range, so no ai child exists yet.
        Run("frames 45 Vertical=1");
        Assert.Null(GameObject.Find("/boneMage/ai"));
        // After 75 frames the ai exists, but the hero is not yet within 12 m: no target and no
        // health bar.
        Run("frames 30 Vertical=1");
        Assert.NotNull(GameObject.Find("/boneMage/ai"));
        Assert.Null(enemy.target);
        Assert.Null(GameObject.Find("/hud/gameplayPanel/enemyHealth(Clone)"));

        Run("frames 115 Vertical=1");
        Assert.Equal(WeltadexGame.player.transform, enemy.target);
        Assert.NotNull(GameObject.Find("/hud/gameplayPanel/enemyHealth(Clone)"));
        Assert.Equal(1, enemy.gameplayGUI.health.sliderValue);

        // 180 frames bring the BoneMage within its 2.5 m reach. It must not come closer than 0.5
        // m.
        var hits = Hits(180);
        Assert.InRange(Distance(enemy), 0.5f, 2.5f);
        hits.AddRange(Hits(150));
        List<float> blows = hits.FindAll(h => h.distance <= 2.5f).ConvertAll(h => h.damage);
        Assert.NotEmpty(blows);
        // Only hits from within 2.5 m count as blows. The record's hit count and damage must match
        // them exactly.
        Assert.Equal(blows.Count, BoneMage.playerHits);
        Assert.Equal(blows.Sum(), BoneMage.playerDamage);
        Assert.Contains(voices, v => v.StartsWith("boneMageAttackVoice"));

        Run("frames 1 button=Attack1\nframes 30");
        Assert.StartsWith("boneMageDamageVoice", enemy.audioSources.voice.clip.name);
        // At the default difficulty full health is 30, so any wound drops it below 30. The slider
        // shows the share left, health over 30.
        Assert.True(enemy.health < 30);
        Assert.Equal(30 - enemy.health, BoneMage.enemyDamage);
        Assert.Equal(enemy.health / 30, enemy.gameplayGUI.health.sliderValue, 3);
    }

    [Theory]
    [InlineData(190, 1)]
    [InlineData(222, 2)]
    public void TheBoneMageCastsItsProjectileAtAFarHeroAndItsBlastAtANearOne(int walk, int spell)
    {
        string cast = spell == 1 ? "boneMageSpell(Clone)" : "boneMageBlast(Clone)";
        string notCast = spell == 1 ? "boneMageBlast(Clone)" : "boneMageSpell(Clone)";
        Play();
        // 190 frames leave the hero far off, which draws the projectile (spell 1). 222 frames
        // bring him close, which draws the blast (spell 2).
        Run("frames " + walk + " Vertical=1");
        bool seen = false, other = false, hurt = false;
        // Each of the 90 frames is checked, so a spell object that lives only briefly under /temp
        // is still seen.
        for (int i = 0; i < 90; i++)
        {
            hurt |= Hits(1).Count > 0;
            seen |= GameObject.Find("/temp/" + cast);
            other |= GameObject.Find("/temp/" + notCast);
        }
        Assert.Contains("boneMageSpellVoice" + spell, voices);
        Assert.True(seen, cast);
        Assert.False(other, notCast);
        Assert.True(hurt);
    }

    [Theory]
    [InlineData(0f, 15f, 5, 2, 3, 3, 6)]
    [InlineData(1f, 45f, 15, 7, 12, 10, 20)]
    public void DifficultyScalesTheBoneMagesHealthAndDamage(float difficulty, float health, int averageDamage, int spellLeast, int spellMost, int blowLeast, int blowMost)
    {
        Run("slide difficulty " + difficulty);
        Play();
        // Full health is 15 at difficulty 0 and 45 at difficulty 1, around the 30 of the default.
        Assert.Equal(health, BoneMage.controller.health);
        Assert.Equal(averageDamage, BoneMage.averageDamage);

        Run("frames 190 Vertical=1");
        var hits = Hits(420);
        List<float> spells = hits.FindAll(h => h.distance > 2.5f).ConvertAll(h => h.damage);
        List<float> blows = hits.FindAll(h => h.distance <= 2.5f).ConvertAll(h => h.damage);
        Assert.NotEmpty(spells);
        Assert.NotEmpty(blows);
        // At difficulty 0 (average 5), spells take 2–3 and blows 3–6. At difficulty 1 (average
        // 15), spells take 7–12 and blows 10–20.
        Assert.All(spells, hit => Assert.InRange(hit, spellLeast, spellMost));
        Assert.All(blows, hit => Assert.InRange(hit, blowLeast, blowMost));
    }

    [Theory]
    [InlineData(ItemAspects.Blue)]
    [InlineData(ItemAspects.Yellow)]
    public void TheBoneMageDropsTheLightItsAspectIndexesAndTheHeroCollectsIt(ItemAspects aspect)
    {
        Play();
        WeltadexEnemy record = BoneMage;
        // Set before the fight so the single dropped item is of the chosen aspect.
        record.controller.dropItems.itemAspects = new[] { aspect };
        Run("frames 190 Vertical=1\nwait 2.5");
        // Up to 8 blows, 25 frames apart, until the record reports the death.
        for (int i = 0; i < 8 && !record.dead; i++) Run("frames 1 button=Attack1\nframes 25");
        Assert.True(record.dead);
        // The record drops its controller, but the object and its component stay in the scene for
        // the death voice.
        Assert.Null(record.controller);
        Assert.StartsWith("boneMageDeathVoice", GameObject.Find("/boneMage").GetComponent<WeltadexEnemyController>().audioSources.voice.clip.name);
        Run("frames 30 Vertical=1");

        LightOfDreams lights = WeltadexGame.lightOfDreams;
        float[] counts = { lights.blue, lights.green, lights.red, lights.violett, lights.yellow };
        // Counts are ordered blue to yellow, so the aspect's value minus one indexes its count:
        // Blue is 1.
        for (int i = 0; i < 5; i++) Assert.Equal(i + 1 == (int)aspect ? 1 : 0, counts[i]);
        Assert.Equal("1", (aspect == ItemAspects.Blue ? WeltadexGame.generalInterface.hud.lightOfDreamsBlue : WeltadexGame.generalInterface.hud.lightOfDreamsYellow).text);
        // The collected item is gone, and no item is left lying.
        Assert.Equal(0, GameObject.Find("/gameItems").transform.childCount);
    }

    [Fact]
    public void EzzilsSpecialAttackHurtsAndKnocksTheBoneMageBack()
    {
        Run("slide difficulty 1");
        Play();
        WeltadexEnemyController enemy = BoneMage.controller;
        // Switches to Ezzil, then walks 230 frames into range.
        Run("frames 1 button=Switch\nframes 40\nframes 230 Vertical=1\nwait 2.5");
        float hitAt = 0, far = 0;
        // Pressing stops as soon as health leaves its full 45 at difficulty 1. hitAt is the
        // distance on the first wounded frame.
        for (int press = 0; press < 5 && enemy.health == 45; press++)
        {
            Run("frames 1 button=SpecialAttack1");
            for (int i = 0; i < 30; i++)
            {
                Host.Frame();
                if (enemy.health < 45 && hitAt == 0) hitAt = Distance(enemy);
            }
        }
        // The special attack takes 25 to 35 of the 45.
        Assert.InRange(enemy.health, 45 - 35, 45 - 25);
        for (int i = 0; i < 30; i++)
        {
            Host.Frame();
            far = Mathf.Max(far, Distance(enemy));
        }
        // Within 30 frames the BoneMage must stand more than 0.3 m farther off than when hit.
        Assert.True(far > hitAt + 0.3f, hitAt + " -> " + far);
    }
}
