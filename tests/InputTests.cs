// Touch input (WeltadexTouchActionBoard, WeltadexTouchstick, WeltadexDial) and touchless input
// (WeltadexTouchless, WeltadexTouchlessActionBoard, WeltadexTouchlessGesture,
// WeltadexTouchlessEffect) and the rules they rest on. The input mode is chosen in the menu, as a
// user would; the host's touches are screen pixels (1024x768; the touchstick at 150,150, the
// switch dial at 874,150, the action board everywhere else), its Leap frames a left hand, right-hand
// gestures and a pointing finger.
using UnityEngine;
using Xunit;

/// <summary>
/// Each test inherits PlayingTest's fixed random seed and its cleared gesture and calibration
/// statics, so every test starts alike.
/// </summary>
public class InputTests : PlayingTest
{
    [Fact]
    public void TouchesDriveTheHero()
    {
        // Touch mode is chosen in the menu before Play, which brings up the touch HUD and the
        // action board used below.
        Run("click touchesInput");
        Play();
        // Each accepted touch adds one child effect here, so childCount counts the accepted
        // touches.
        Transform effects = WeltadexTouchActionBoard.board.dynamicPanel;
        Run("touch down 700 500\nframes 1");
        Assert.Equal(1, effects.childCount);
        // The effect sits at the touch's offset from the screen centre: 700-512=188 and
        // 500-384=116.
        Assert.Equal(new Vector3(188, 116, 0), effects.GetChild(0).localPosition);
        Run("touch move 720 490\nframes 1");
        Assert.Equal(new Vector3(208, 106, 0), effects.GetChild(0).localPosition);
        Run("touch up\nframes 1");
        Assert.False(effects.GetChild(0).GetComponent<ParticleSystem>().enableEmission);

        // In coop only the own hero's turn takes touches; a turn that changes during a touch does not strand it.
        WeltadexGame.coopMode = CoopModes.Master;
        // coopMode and coopChar are statics; with the turn on the own hero, touch 2 is accepted.
        WeltadexGame.coopChar = Chars.Weltadex;
        Run("touch down 700 500 2\nframes 1");
        WeltadexGame.coopChar = Chars.Ezzil;
        Run("touch up 2\nframes 1\ntouch down 600 500 3\nframes 1");
        // Touch 3 began on the other hero's turn and added no effect. Touch 2's effect still
        // stopped, though its turn ended during the touch.
        Assert.Equal(2, effects.childCount);
        Assert.False(effects.GetChild(1).GetComponent<ParticleSystem>().enableEmission);
        WeltadexGame.coopChar = Chars.Weltadex;
        // Touch 3 was never accepted, so moving and lifting it must raise no exception.
        Run("touch move 620 500 3\nframes 1\ntouch up 3\nframes 1");
        Assert.Empty(Engine.exceptions);
        // Reset, as the static would otherwise keep coop on for the steps below.
        WeltadexGame.coopMode = CoopModes.None;

        Run("swipe 400 400 550 400");
        Assert.Contains("layerUpperBody.attack1", Watch(20));
        // Touch 1 at 150,150 is on the touchstick, and an 80 px drag held for 30 frames walks the
        // hero.
        Run("frames 10\ntouch down 150 150 1\ntouch move 150 230 1\nframes 30\ntouch up 1\nframes 30");
        Assert.True(PlayerPos.z > 1, "walked " + PlayerPos);
        Run("doubletap 150 150");
        Assert.True(Highest(40) > 1, "jumped");

        // A swipe that starts on the switch dial changes the hero, and 40 frames let the switch
        // finish.
        Run("frames 30\nswipe 874 150 1100 150\nframes 40");
        Assert.Equal(Chars.Ezzil, WeltadexGame.currentChar);
        Run("doubletap 500 500");
        Assert.Contains("layerDefault.specialAttack1Start", Watch(20));
    }

    /// <summary>
    /// (-120,20) is about 9.5° off horizontal, so attack 1. (120,50) is about 22.6° off horizontal
    /// and 22.4° off the diagonal, so no attack. (60,0) is straight but shorter than the 120 that
    /// suffices.
    /// </summary>
    [Theory]
    [InlineData(120, 0, 1)]
    [InlineData(-120, 20, 1)]
    [InlineData(100, 100, 2)]
    [InlineData(-100, 100, 2)]
    [InlineData(0, -120, 3)]
    [InlineData(120, 50, 0)]
    [InlineData(60, 0, 0)]
    public void ASwipeIsALineWithinTwentyDegreesAndAsLongAsItsVector(int dx, int dy, int attack)
    {
        Run("click touchesInput");
        Play();
        Run("swipe 500 400 " + (500 + dx) + " " + (400 + dy));
        string seen = Watch(30);
        for (int a = 1; a <= 3; a++) Assert.Equal(a == attack, seen.Contains("layerUpperBody.attack" + a));
    }

    /// <summary>
    /// The knob stops at 40 px, as the -60 case shows. A 15 px drag gives no motion at sensitivity
    /// 0 but axis 0.2857 at sensitivity 1.
    /// </summary>
    [Theory]
    [InlineData(0f, 15, 15, 0f)]
    [InlineData(0f, 60, 60, 0.5f)]
    [InlineData(1f, 15, 15, 0.2857f)]
    [InlineData(1f, -60, -40, -1f)]
    public void TheTouchstickHasADeadZoneAndReachesFullSpeedSoonerTheMoreSensitive(float sensitivity, int drag, int knob, float axis)
    {
        Run("slide touchstickSensitivity " + sensitivity + "\nclick touchesInput");
        Play();
        Transform stick = WeltadexGame.generalInterface.hud.touchsticks.touchstickL.transform;
        Vector3 rest = stick.localPosition;
        Run("touch down 150 150 1\ntouch move 150 " + (150 + drag) + " 1\nframes 20");
        Assert.Equal(rest + new Vector3(0, knob, 0), stick.localPosition);
        float z = PlayerPos.z;
        Run("frames 30");
        // 30 frames are half a second, so the speed is compared with axis times 6 units a second:
        // axis 0.5 expects 3 ± 0.15.
        Assert.InRange((PlayerPos.z - z) / 0.5f, axis * 6 - 0.15f, axis * 6 + 0.15f);
    }

    [Fact]
    public void WithGyroTheTiltSteersAndTheStickDoesNot()
    {
        Run("check gyro true\nclick touchesInput\ngyro 0 315 0");
        Play();
        Run("touch down 150 150 1\ntouch move 150 250 1\nframes 30");
        // With the gyro on, the stick drag leaves the hero exactly at the origin.
        Assert.Equal(Vector3.zero, PlayerPos);
        Run("gyro 20 315 0\nframes 30");
        Assert.True(PlayerPos.x > 1, "tilted right: " + PlayerPos);
        Assert.InRange(PlayerPos.z, -0.1f, 0.1f);
    }

    [Fact]
    public void TheLeapHandsDriveTheHeroAndTheMenu()
    {
        Assert.Null(GameObject.Find("/_gameTouchlessController"));
        Run("click leapInput");
        Assert.NotNull(GameObject.Find("/_gameTouchlessController"));
        Play();
        GameObject overlay = WeltadexGame.generalInterface.hud.waitForLeapCalibrationOverlay.gameObject;
        Assert.True(overlay.activeSelf);
        // A left hand held at this rest point for one second completes calibration.
        Run("leap hand -100 200 0\nwait 1");
        Assert.False(overlay.activeSelf);

        // Moving the hand to z -30 from rest walks the hero, and back at rest he stops.
        Run("leap hand -100 200 -30\nframes 60\nleap hand -100 200 0\nframes 30");
        Assert.True(PlayerPos.z > 2, "walked " + PlayerPos);
        Run("frames 1 key=Escape\nframes 10\nframes 1 key=Escape\nwait 1");
        Assert.Equal(1, Time.timeScale);
        Transform effects = WeltadexTouchlessActionBoard.dynamicPanel;
        Run("leap swipe 150 0");
        Assert.Equal("touchlessGestureWeltadex(Clone)", effects.GetChild(0).name);
        Assert.Contains("layerUpperBody.attack1", Watch(20));
        Run("frames 20\nleap circle");
        Assert.Contains("layerDefault.spell1Start", Watch(20));
        // Three extra hand values held for three frames, followed by the rest pose again, switch
        // the hero.
        Run("frames 20\nleap hand -100 200 0 0 0.7 -0.7\nframes 3\nleap hand -100 200 0\nframes 40");
        Assert.Equal(Chars.Ezzil, WeltadexGame.currentChar);
        Run("leap hand -100 300 0\nframes 3\nleap hand -100 200 0");
        Assert.True(Highest(40) > 1, "jumped");

        // With no hands, the menu opens after between 7 and 9 seconds.
        Run("leap off\nwait 7");
        Assert.False(WeltadexGameMenu.menu._interface.activeSelf);
        Run("wait 2");
        Assert.True(WeltadexGameMenu.menu._interface.activeSelf);
        Run("leap finger 412 84 0.5\nframes 3\nleap none\nframes 3");   // the finger lost for a moment, then back
        // Pointing at one spot keeps the menu open past half a second and hides it within a second
        // and a half.
        Run("leap finger 412 84 0.5\nframes 3\nleap finger 412 84\nwait 0.5");
        Assert.True(WeltadexGameMenu.menu._interface.activeSelf);
        Run("wait 1");
        Assert.False(WeltadexGameMenu.menu._interface.activeSelf);
    }
}
