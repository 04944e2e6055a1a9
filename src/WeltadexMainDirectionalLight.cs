using UnityEngine;

/// <summary>
/// The level's main light. The coop master sends its rotation to the slave, which applies it.
/// </summary>
[System.Serializable]
public class WeltadexMainDirectionalLight : MonoBehaviour
{
    public static WeltadexMainDirectionalLight mainLight;

    public virtual void Awake() {
        mainLight = this;
    }

    public static void setEulerAngles(Vector3 eulerAngles) {
        if (mainLight) mainLight.transform.eulerAngles = eulerAngles;
    }

    public static void sendCoopSlaveLightRotation() {
        if (mainLight) WeltadexGameSocket.send("mainDirectionalLightEulerAngles", mainLight.transform.eulerAngles);
    }
}
