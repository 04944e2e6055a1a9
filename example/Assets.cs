// The host that stands in for the engine's part: plays what the missing assets would. The heroes'
// animation controller (HeroAnimatorPlayer: the layer states each action passes through), the
// BoneMage's RAIN behaviour tree (EnemyBrain: its actions while its target is near) and a lifetime
// for the BoneMage blast (DestroyAfter).
using System.Collections.Generic;
using UnityEngine;
using RAIN.Core;

/// <summary>
/// On a hero's object, beside its Animator. Each LateUpdate it advances every layer by one frame of
/// its current sequence; an idle layer starts the sequence its action parameter asks for. A state
/// ending in '*' is held until released (jumpInAir until playerTouchDown; death for good).
/// </summary>
public class HeroAnimatorPlayer : MonoBehaviour
{
    static readonly string[] layers = { "layerDefault", "layerUpperBody", "layerFull" };
    Animator anim;
    readonly List<string>[] queue = { new List<string>(), new List<string>(), new List<string>() };
    int walkFrames;

    public virtual void Start()
    {
        anim = GetComponent<Animator>();
        for (int l = 0; l < 3; l++) Play(l, Idle(l));
    }

    string Idle(int layer)
    {
        if (layer > 0) return "noAction";
        return anim.GetFloat("playerSpeed") > 0.1f ? "walkRunForward" : "idle1";
    }

    void Play(int layer, string state) { anim.Play(layers[layer] + "." + state, layer); }

    static void Seq(List<string> q, string state, int frames) { for (int i = 0; i < frames; i++) q.Add(state); }

    void Trigger(int layer, List<string> q)
    {
        if (layer == 0)
        {
            if (anim.GetInteger("playerSpell") > 0) { Seq(q, "spell1Start", 8); Seq(q, "spell1InBetween", 3); }
            else if (anim.GetInteger("playerSpecialAttack") > 0) { Seq(q, "specialAttack1Start", 14); Seq(q, "specialAttack1InBetween", 3); }
        }
        else if (layer == 1)
        {
            if (anim.GetBool("playerJump")) { Seq(q, "jumpStart", 6); q.Add("jumpInAir*"); }
            else if (anim.GetInteger("playerAttack") > 0) Seq(q, "attack" + anim.GetInteger("playerAttack"), 20);
            else if (anim.GetInteger("playerDamage") > 0) Seq(q, "damage" + anim.GetInteger("playerDamage"), 15);
        }
        else
        {
            if (anim.GetBool("playerDeath")) { q.Add("death*"); return; }
            if (anim.GetBool("playerSwitch")) { Seq(q, "switchStart", 8); Seq(q, "switchInBetween", 3); }
            else if (anim.GetInteger("playerCombo") > 0) Seq(q, "combo" + anim.GetInteger("playerCombo"), 30);
        }
        if (q.Count > 0) q.Add("actionComplete");
    }

    public virtual void LateUpdate()
    {
        for (int l = 0; l < 3; l++)
        {
            List<string> q = queue[l];
            if (q.Count > 0 && q[0] == "jumpInAir*") { if (anim.GetBool("playerTouchDown")) q.RemoveAt(0); }
            else if (q.Count > 0 && q[0] != "death*") q.RemoveAt(0);
            if (q.Count == 0) Trigger(l, q);
            Play(l, q.Count > 0 ? q[0].TrimEnd('*') : Idle(l));
        }
        // The walk cycle's step curve: a footstep every third of a second while walking.
        bool walking = queue[0].Count == 0 && anim.GetFloat("playerSpeed") > 0.1f;
        walkFrames = walking ? walkFrames + 1 : 0;
        anim.SetFloat("playerStep", walking && walkFrames % 20 == 10 ? 1f : 0f);
    }
}

/// <summary>
/// On the BoneMage, the behaviour tree's part: while its target is the player it attacks within
/// reach every waitBetweenAttacks seconds (PlayerHitAction after waitBeforeHitDetection), casts its
/// projectile at a far player (EnemyAimForDistantPlayer, EnemyDistanceSpell, charSpell1Fire) and its
/// blast at a middling one (charSpell2Fire), and plays the voice actions for sight, attack, damage
/// and death. The animator floats and ints it sets are the animation's.
/// </summary>
public class EnemyBrain : MonoBehaviour
{
    public float reach = 2.5f, spellDistance = 6f;
    WeltadexEnemyController ctl;
    Animator anim;
    Agent agent;
    float attackIn, hitIn = -1, freezeIn, damageAniIn, spellIn = 1;
    int fired, stepFrames;
    bool sighted, dead;

    public virtual void Start()
    {
        ctl = GetComponent<WeltadexEnemyController>();
        anim = GetComponentInChildren<Animator>();
        agent = GetComponentsInChildren<RAINAgent>(true)[0].Agent;
    }

    void Run(RAIN.Action.Action action) { agent.RunAction(action, Time.deltaTime); }

    public virtual void LateUpdate()
    {
        ActionContext ctx = agent.actionContext;
        float dt = Time.deltaTime;
        if (fired > 0) { anim.SetFloat("charSpell" + fired + "Fire", 0); fired = 0; }
        if (dead) return;
        if (ctx.GetContextItem<int>("charDeath") > 0)
        {
            dead = true;
            anim.SetInteger("charDeath", ctx.GetContextItem<int>("charDeath"));
            Run(new EnemyPlayDeathAudioClip());
            return;
        }
        if (ctx.GetContextItem<int>("charDamage") > 0)
        {
            anim.SetInteger("charDamage", ctx.GetContextItem<int>("charDamage"));
            Run(new EnemyPlayDamageAudioClip());
            ctx.SetContextItem("charDamage", 0);
            damageAniIn = ctx.GetContextItem<float>("damageAniTime");
            freezeIn = ctx.GetContextItem<float>("damageFreezeTime");
            hitIn = -1;
        }
        if (damageAniIn > 0 && (damageAniIn -= dt) <= 0) anim.SetInteger("charDamage", 0);
        bool moving = ctl.velocity.magnitude > 0.1f;
        stepFrames = moving ? stepFrames + 1 : 0;
        anim.SetFloat("charStep", moving && stepFrames % 24 == 12 ? 1f : 0f);
        if (freezeIn > 0) { freezeIn -= dt; return; }

        GameObject player = WeltadexGame.player;
        bool engaged = player && ctl.target == player.transform && WeltadexGame.gameOverState == GameOverStates.None;
        if (!engaged) { sighted = false; hitIn = -1; anim.SetInteger("charAttack", 0); return; }
        if (!sighted) { sighted = true; Run(new EnemyPlayPlayerSightAudioClip()); }
        Vector3 d = player.transform.position - transform.position;
        d.y = 0;
        float distance = d.magnitude;
        if (hitIn >= 0 && (hitIn -= dt) < 0)
        {
            anim.SetInteger("charAttack", 0);
            if (distance <= reach) Run(new PlayerHitAction());
        }
        attackIn -= dt;
        spellIn -= dt;
        if (distance <= reach && attackIn <= 0)
        {
            int n = Random.Range(1, ctx.GetContextItem<int>("attackAniCount") + 1);
            ctx.SetContextItem("charAttack", n);
            ctx.SetContextItem("charSpell", 0);
            anim.SetInteger("charAttack", n);
            Run(new EnemyPlayAttackAudioClip());
            hitIn = ctx.GetContextItem<float>("waitBeforeHitDetection");
            attackIn = ctx.GetContextItem<float>("waitBetweenAttacks");
        }
        else if (distance > reach && spellIn <= 0)
        {
            int spell = distance >= spellDistance ? 1 : 2;
            ctx.SetContextItem("charAttack", 0);
            ctx.SetContextItem("charSpell", spell);
            if (spell == 1) Run(new EnemyAimForDistantPlayer());
            Run(new EnemyPlayAttackAudioClip());
            if (spell == 1) Run(new EnemyDistanceSpell());
            anim.SetFloat("charSpell" + spell + "Fire", 1);
            fired = spell;
            spellIn = spell == 1 ? 3f : 4f;
        }
    }
}

/// <summary>Removes its object after some seconds (the blast asset's own lifetime).</summary>
public class DestroyAfter : MonoBehaviour
{
    public float seconds = 1;

    public virtual void Start() { Destroy(gameObject, seconds); }
}
