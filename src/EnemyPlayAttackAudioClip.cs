/*
 * A RAIN action that, on start, reads one-based clip numbers for an attack voice and a spell voice
 * from the action context. It plays each selected clip on the enemy's voice source.
 */
using UnityEngine;
using RAIN.Action;
using RAIN.Core;

[System.Serializable]
public class EnemyPlayAttackAudioClip : Action
{
    public EnemyPlayAttackAudioClip(){
    }
    public override void newclass() {
        actionName = "EnemyPlayAttackAudioClip";
    }
    public override ActionResult Start(Agent agent, float deltaTime) {
        // The Mind sits on a child of the enemy object, so the controller is looked up on the
        // parent transform.
        WeltadexEnemyController controller = (WeltadexEnemyController)(((Mind)agent.Mind).transform.parent).GetComponent("WeltadexEnemyController");
        // Context values are one-based: 0 or less selects no clip, and 2 selects attackVoices[1].
        int usedCharacterAttackClip = actionContext.GetContextItem<int>("charAttack");
        int usedCharacterSpellClip = actionContext.GetContextItem<int>("charSpell");
        if (usedCharacterAttackClip > 0) {
            controller.playAudioClip(controller.sounds.attackVoices[(usedCharacterAttackClip - 1)], controller.audioSources.voice, 0.3f, false, false);
        }
        if (usedCharacterSpellClip > 0) {
            controller.playAudioClip(controller.sounds.spellVoices[(usedCharacterSpellClip - 1)], controller.audioSources.voice, 0.3f, false, false);
        }
        return ActionResult.SUCCESS;
    }
    public override ActionResult Execute(Agent agent, float deltaTime) {
        return ActionResult.SUCCESS;
    }
    public override ActionResult Stop(Agent agent, float deltaTime) {
        return ActionResult.SUCCESS;
    }
}
