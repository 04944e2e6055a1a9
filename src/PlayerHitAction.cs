/*
 * A RAIN action that, on start, deals a random amount of damage to the player and adds it to the
 * attacking enemy's hit statistics.
 */
using UnityEngine;
using RAIN.Action;
using RAIN.Core;

[System.Serializable]
public class PlayerHitAction : Action
{
    public PlayerHitAction(){
    }
    public override void newclass() {
        actionName = "PlayerHitAction";
    }
    public override ActionResult Start(Agent agent, float deltaTime) {
        int currentDamageMin = actionContext.GetContextItem<int>("damageMin");
        int currentDamageMax = actionContext.GetContextItem<int>("damageMax");
        // Random.Range with int arguments excludes the maximum, so damageMin 7 and damageMax 14
        // give 7 to 13, which is negated into a health change of -7 to -13.
        int currentDamage = -Random.Range(currentDamageMin, currentDamageMax);
        WeltadexGame.changePlayerHealth(currentDamage, Chars.None);
        WeltadexEnemy ownEnemy = ((WeltadexEnemyController)((Mind)agent.Mind).transform.parent.gameObject.GetComponent(typeof(WeltadexEnemyController))).weltadexEnemy;
        // Subtracting the negative value adds it, so a -9 hit raises playerDamage by 9.
        ownEnemy.playerDamage -= currentDamage;
        ownEnemy.playerHits += 1;
        return ActionResult.SUCCESS;
    }
    public override ActionResult Execute(Agent agent, float deltaTime) {
        return ActionResult.SUCCESS;
    }
    public override ActionResult Stop(Agent agent, float deltaTime) {
        return ActionResult.SUCCESS;
    }
}
