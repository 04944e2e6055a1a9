/*
 * A RAIN action that, on start, plays one enemy death voice clip on the voice source through the
 * short playAudioClip overload, picked by a one-based context index.
 */
using UnityEngine;
using RAIN.Action;
using RAIN.Core;

[System.Serializable]
public class EnemyPlayDeathAudioClip : Action
{
    public EnemyPlayDeathAudioClip(){
    }
    public override void newclass() {
        actionName = "EnemyPlayDeathAudioClip";
    }
    public override ActionResult Start(Agent agent, float deltaTime) {
        WeltadexEnemyController controller = (WeltadexEnemyController)(((Mind)agent.Mind).transform.parent).GetComponent("WeltadexEnemyController");
        // Must lie between 1 and deathVoices.Length; for example, 1 plays deathVoices[0].
        int usedCharacterDeathClip = actionContext.GetContextItem<int>("charDeath");
        controller.playAudioClip(controller.sounds.deathVoices[(usedCharacterDeathClip - 1)], controller.audioSources.voice);
        return ActionResult.SUCCESS;
    }
    public override ActionResult Execute(Agent agent, float deltaTime) {
        return ActionResult.SUCCESS;
    }
    public override ActionResult Stop(Agent agent, float deltaTime) {
        return ActionResult.SUCCESS;
    }
}
