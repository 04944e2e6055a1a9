/*
 * A RAIN behaviour action that, when it starts, aims the enemy's controller at the player's
 * current position. Every phase then reports success at once.
 */
using UnityEngine;
using RAIN.Action;
using RAIN.Core;

[System.Serializable]
public class EnemyAimForDistantPlayer : Action
{
    public EnemyAimForDistantPlayer(){
    }
    public override void newclass() {
        actionName = "EnemyAimForDistantPlayer";
    }
    public override ActionResult Start(Agent agent, float deltaTime) {
        WeltadexEnemyController controller = (WeltadexEnemyController)(((Mind)agent.Mind).transform.parent).GetComponent("WeltadexEnemyController");
        // The offset from the enemy to the player is stored unnormalised and taken only once, at
        // start, so later player movement does not change it here.
        controller.targetDirection = WeltadexGame.player.transform.position - controller.transform.position;
        return ActionResult.SUCCESS;
    }
    public override ActionResult Execute(Agent agent, float deltaTime) {
        return ActionResult.SUCCESS;
    }
    public override ActionResult Stop(Agent agent, float deltaTime) {
        return ActionResult.SUCCESS;
    }
}
