using UnityEngine;

/// <summary>
/// An item an enemy drops.
/// </summary>
public interface IWeltadexGameItem
{
    void drop();
}

/// <summary>
/// A light of dreams: the player's item sensor finds it by the aspect of its child entity, and
/// collecting it counts it on the HUD.
/// </summary>
[System.Serializable]
public class WeltadexLightOfDreams : MonoBehaviour, IWeltadexGameItem
{
    public ItemAspects aspect = ItemAspects.Blue;
    internal bool collected;

    public virtual void drop() {
        WeltadexGame.addToGameItems(this.gameObject);
    }

    public virtual void collect() {
        collected = true;
        WeltadexGame.changeLightOfDreams(aspect);
        UnityEngine.Object.Destroy(this.gameObject);
    }
}
