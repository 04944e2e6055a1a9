/*
 * Applies damage once, to the first object the RAIN sensor reports with the configured aspect. The
 * damage goes to that object's enemy controller, its player controller, or both if it carries
 * both. At start the object is registered with the game's temporary objects.
 */
using UnityEngine;

[System.Serializable]
public class WeltadexBlast : MonoBehaviour
{
    public string hitTouchAspect = "Aspect name";
    public RAIN.Sensors.Sensor hitSensor;
    public int damage;
    public float lifetime;
    private bool hit;
    public virtual void Start() {
        WeltadexGame.addToTemp(this.gameObject);
        if (this.damage == 0) {
            WeltadexGame.debugLog("WeltadexProjectile: no damage has been set by script.");
        }
    }
    public virtual void Update() {
        if (!this.hit) {
            // Once the hit flag is set, the sensor is no longer queried, so a blast damages only
            // one object.
            System.Collections.Generic.List<GameObject> objectsInRange = this.hitSensor.GetObjectsWithAspect(this.hitTouchAspect);
            if (objectsInRange.Count > 0) {
                this.performHit(objectsInRange[0]);
            }
        }
    }
    public virtual void performHit(GameObject objectHit) {
        this.hit = true;
        WeltadexEnemyController enemy = (WeltadexEnemyController)objectHit.GetComponent(typeof(WeltadexEnemyController));
        WeltadexThirdPersonController player = (WeltadexThirdPersonController)objectHit.GetComponent(typeof(WeltadexThirdPersonController));
        if (enemy) {
            enemy.changeEnemyHealth(-this.damage);
        }
        if (player) {
            player.changePlayerHealth(-this.damage);
        }
    }
}
