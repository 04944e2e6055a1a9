/*
 * A RAIN action registered as EnemyPlayPlayerSightAudioClip with empty start, execute and stop
 * phases. Each phase returns success at once and plays no sound.
 */
using UnityEngine;
using RAIN.Action;
using RAIN.Core;

[System.Serializable]
public class EnemyPlayPlayerSightAudioClip : Action
{
    public EnemyPlayPlayerSightAudioClip(){
    }
    public override void newclass() {
        actionName = "EnemyPlayPlayerSightAudioClip";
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
