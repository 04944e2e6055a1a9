using UnityEngine;

/// <summary>
/// The spell projectile of the player and the BoneMage. It flies by the force its launcher gives
/// its rigidbody, hits like WeltadexBlast the first object its sensor reports with the aspect, and
/// is removed after the hit or after its lifetime.
/// </summary>
[System.Serializable]
public class WeltadexProjectile : WeltadexBlast
{
    public float speed = 1000;

    public override void Start() {
        base.Start();
        if (this.lifetime > 0) UnityEngine.Object.Destroy(this.gameObject, this.lifetime);
    }

    public override void performHit(GameObject objectHit) {
        base.performHit(objectHit);
        UnityEngine.Object.Destroy(this.gameObject);
    }
}
