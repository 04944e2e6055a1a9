using UnityEngine;
using Xunit;

public class MenuTests : GameTest
{
    [Fact]
    public void SettingsAreStoredAndReadBackOnTheNextStart()
    {
        Run("slide difficulty 0.8\ncheck autoAim false\nframes 2");
        Assert.Equal(0.8f, PlayerPrefs.GetFloat("difficulty"), 3);
        Assert.Equal("False", PlayerPrefs.GetString("autoAim"));

        Engine.Reset();
        Scenes.Register();
        Engine.LoadScene("mainMenu");
        Host.Frames(2);
        Assert.Equal(0.8f, WeltadexGameMenu.settings.difficulty.sliderValue, 3);
        Assert.False(WeltadexGameMenu.settings.autoAim.isChecked);
        Assert.Equal(0.8f, WeltadexGame.normalizedDifficulty, 3);
    }
}
