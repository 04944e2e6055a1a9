/*
 * A per-enemy record built from a controller. It links the record and the controller in both
 * directions and holds that enemy's combat statistics.
 */
using UnityEngine;

[System.Serializable]
public class WeltadexEnemy : ScriptableObject
{
    public WeltadexEnemyController controller;
    public Transform transform;
    public float angleToPlayer = 360f;
    public bool autoAimStarted;
    public WeltadexEnemyType type;
    public bool wasInCombat;
    public int playerHits;
    public float playerDamage;
    public int averageDamage;
    public float enemyDamage;
    public bool dead;
    public static WeltadexEnemy create(WeltadexEnemyController _controller) {
        WeltadexEnemy enemy = (WeltadexEnemy)ScriptableObject.CreateInstance(typeof(WeltadexEnemy));
        enemy.controller = _controller;
        enemy.controller.weltadexEnemy = enemy;
        enemy.transform = _controller.transform;
        enemy.type = _controller.type;
        // The midpoint of the damage range, using integer division: 7 + (14 - 7) / 2 = 7 + 3 = 10.
        enemy.averageDamage = _controller.actions.damageMin + ((_controller.actions.damageMax - _controller.actions.damageMin) / 2);
        return enemy;
    }
}
