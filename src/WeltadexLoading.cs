using UnityEngine;

/// <summary>
/// The loading panel; progress from 0 to 1 fills its bar.
/// </summary>
[System.Serializable]
public class WeltadexLoading : MonoBehaviour
{
    public UISlider bar;

    public float progress {
        get { return bar.sliderValue; }
        set { bar.sliderValue = value; }
    }
}
