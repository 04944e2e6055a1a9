using UnityEngine;

/// <summary>
/// An enemy's health bar over its head; sliderValue is the health from 0 to 1.
/// </summary>
[System.Serializable]
public class WeltadexGameplayGUIHealthBar : MonoBehaviour
{
    public UISlider slider;

    public float sliderValue {
        get { return slider.sliderValue; }
        set { slider.sliderValue = value; }
    }
}
