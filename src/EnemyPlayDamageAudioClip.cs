/*
 * A RAIN action that, on start, plays one of the enemy's damage voice clips on its voice source,
 * picked by a one-based index from the action context.
 */
using UnityEngine;
using RAIN.Action;
using RAIN.Core;

[System.Serializable]
public class EnemyPlayDamageAudioClip : Action
{
    public EnemyPlayDamageAudioClip(){
    }
    public override void newclass() {
        actionName = "EnemyPlayDamageAudioClip";
    }
    public override ActionResult Start(Agent agent, float deltaTime) {
        WeltadexEnemyController controller = (WeltadexEnemyController)(((Mind)agent.Mind).transform.parent).GetComponent("WeltadexEnemyController");
        // There is no zero check here, so the value must lie between 1 and damageVoices.Length;
        // for example, 3 plays damageVoices[2].
        int usedCharacterDamageClip = actionContext.GetContextItem<int>("charDamage");
        controller.playAudioClip(controller.sounds.damageVoices[(usedCharacterDamageClip - 1)], controller.audioSources.voice, 0.3f, false, true);
        return ActionResult.SUCCESS;
    }
    public override ActionResult Execute(Agent agent, float deltaTime) {
        return ActionResult.SUCCESS;
    }
    public override ActionResult Stop(Agent agent, float deltaTime) {
        return ActionResult.SUCCESS;
    }
}
