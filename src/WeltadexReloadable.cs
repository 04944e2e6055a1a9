using UnityEngine;

/// <summary>
/// The reload of a move (weltadexSpell, ezzilSpecialAttack): reset() empties it, it refills over
/// reloadTime seconds and shows its fill through WeltadexGame.setReloadableGUI. On a coop Slave it
/// is disabled and the master sends its fill and reloaded flag.
/// </summary>
[System.Serializable]
public class WeltadexReloadable : MonoBehaviour
{
    public string reloadableName = "weltadexSpell";
    public float reloadTime = 5;
    public bool reloaded = true;
    internal float normalizedReload = 1;

    public virtual void Update()
    {
        if (!reloaded)
        {
            setNormalizedReload(normalizedReload + Time.deltaTime / reloadTime);
            if (WeltadexGame.coopMode != CoopModes.None)
                WeltadexGameSocket.send(reloadableName, normalizedReload);

            if (normalizedReload >= 1)
            {
                reloaded = true;

                if (WeltadexGame.coopMode != CoopModes.None)
                    WeltadexGameSocket.sendImportant(reloadableName + "Reloaded", true);
            }
        }
    }

    public virtual void reset()
    {
        reloaded = false;
        setNormalizedReload(0);

        if (WeltadexGame.coopMode != CoopModes.None)
            WeltadexGameSocket.sendImportant(reloadableName + "Reloaded", false);
    }

    public virtual void setNormalizedReload(float value)
    {
        normalizedReload = Mathf.Clamp01(value);
        WeltadexGame.setReloadableGUI(reloadableName, normalizedReload);
    }
}
