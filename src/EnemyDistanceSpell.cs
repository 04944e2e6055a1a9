/*
 * A RAIN action registered as EnemyDistanceSpell whose start, execute and stop phases do nothing
 * and return success immediately, so a behaviour tree node using it simply passes.
 */
using UnityEngine;
using RAIN.Action;
using RAIN.Core;

[System.Serializable]
public class EnemyDistanceSpell : Action
{
    public EnemyDistanceSpell(){
    }
    public override void newclass() {
        actionName = "EnemyDistanceSpell";
    }
    public override ActionResult Start(Agent agent, float deltaTime) {
        return ActionResult.SUCCESS;
    }
    public override ActionResult Execute(Agent agent, float deltaTime) {
        return ActionResult.SUCCESS;
    }
    public override ActionResult Stop(Agent agent, float deltaTime) {
        return ActionResult.SUCCESS;
    }
}
