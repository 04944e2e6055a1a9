using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class WidgetTests : GameTest, System.IDisposable
{
    readonly List<string> logs = new List<string>();

    public WidgetTests() { Engine.log = logs.Add; }

    void System.IDisposable.Dispose() { Engine.log = System.Console.WriteLine; Dispose(); }

    static T Make<T>(string name, params System.Type[] others) where T : Component
    {
        return (T)new GameObject(name, others).AddComponent(typeof(T));
    }

    // The activity indicator turns and masks on real time, flips its fill when full, and hides;
    // the menu's coop-check indicator starts hidden.
    [Fact]
    public void ActivityIndicatorTurnsAndMasksThenHides()
    {
        Assert.False(WeltadexGameMenu.menu.checkCoopServerActivityIndicator.gameObject.activeSelf);
        var indicator = Make<WeltadexActivityIndicator>("indicator", typeof(UISprite));
        indicator.style = WeltadexActivityIndicatorStyle.Both;
        UISprite sprite = indicator.GetComponent<UISprite>();
        sprite.fillAmount = 0;
        Host.Frames(30);   // 0.5 s at speed 100
        Assert.Equal(50f, indicator.transform.rotation.eulerAngles.z, 1);
        Assert.Equal(0.5f, sprite.fillAmount, 2);
        Host.Frames(40);
        Assert.True(sprite.fillAmount < 0.2f);
        Assert.True(sprite.invert);
        indicator.hide();
        Assert.False(indicator.gameObject.activeSelf);
    }

    // The waiting dots count down from three to none, then start again.
    [Fact]
    public void WaitingDotsCountDownAndStartAgain()
    {
        var label = Make<UILabel>("waiting", typeof(WeltadexWaitingDots));
        var seen = new List<string>();
        for (int i = 0; i < 5; i++) { Host.Frames(i == 0 ? 30 : 60); seen.Add(label.text); }
        Assert.Equal(new[] { "...", "..", ".", "", "..." }, seen);
    }

    // The intro over the menu shows its panel and plays its movie with the billboard's audio from the
    // start; a click stops and hides it.
    [Fact]
    public void IntroVideoPlaysWithItsSoundAndAClickStopsIt()
    {
        var video = GameObject.Find("introVideo").GetComponent<WeltadexVideo>();
        AudioSource sound = video.videoBillboard.GetComponent<AudioSource>();
        Assert.Equal(1f, video.GetComponent<UIPanel>().alpha);
        Assert.Same(video.movieTexture, video.videoBillboard.mainTexture);
        Assert.Same(video.movieAudioClip, sound.clip);
        Assert.True(video.movieTexture.isPlaying && sound.isPlaying);
        Run("click introVideo");
        Assert.False(video.movieTexture.isPlaying || sound.isPlaying);
        Assert.False(video.gameObject.activeSelf);
    }

    // The FPS counter shows the frames a second of each half second while debug is set in the menu;
    // without debug it shows nothing.
    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void FpsCounterShowsTheRateWhileDebugIsOn(bool debug)
    {
        Run("check debug " + debug);
        Play();
        Assert.Equal(debug, logs.Contains("GUI.Box: FPS: 60.00"));
        Assert.Equal(debug, logs.Exists(l => l.StartsWith("GUI.Box: FPS")));
    }

    // The camera rig follows the player (without turning, as faceForward is off in the level);
    // a follower with faceForward also turns with its target.
    [Fact]
    public void FollowTransformKeepsTheCameraRigOnThePlayer()
    {
        Play();
        Run("frames 30 Horizontal=1");
        Transform player = WeltadexGame.player.transform, rig = GameObject.Find("cameraRig").transform;
        Assert.True(player.position.x > 2);
        Assert.Equal(player.position, rig.position);
        Assert.Equal(Vector3.forward, rig.forward);

        var follower = Make<FollowTransform>("follower");
        follower.targetTransform = player;
        follower.faceForward = true;
        Host.Frames(1);
        Assert.Equal(player.position, follower.transform.position);
        Assert.True(Vector3.Angle(player.forward, follower.transform.forward) < 0.01f);
    }

    // The device tilt pushes the level's ball, and it rolls by the distance it travelled (360° a
    // circumference).
    [Fact]
    public void RollABallRollsAsFarAsItMoves()
    {
        Play();
        GameObject ball = GameObject.Find("ball");
        Vector3 start = ball.transform.position;
        Run("tilt 1 1 0\nframes 40");   // tilt (-1, 0, 1): towards -x and +z
        ball.GetComponent<Rigidbody>().isKinematic = true;
        Host.Frames(1);   // LateUpdate rolls the last step
        Vector3 moved = ball.transform.position - start;
        Assert.True(moved.x < -0.1f && Mathf.Abs(moved.x + moved.z) < 1e-4f);
        Vector3 up = ball.transform.up;
        Assert.True(Vector3.Angle(new Vector3(up.x, 0, up.z), moved) < 1);   // the top rolls forward
        Assert.Equal(moved.magnitude / (float)System.Math.PI * 360, Vector3.Angle(Vector3.up, up), 1);
    }

    // The level's water camera's near plane becomes the horizontal plane through plane.position: a
    // point on it maps to the near clip depth, points under it lie inside the view and points above it are
    // clipped.
    [Fact]
    public void ObliqueNearClipsAtThePlane()
    {
        Play();
        var cam = GameObject.Find("waterCamera").GetComponent<Camera>();
        System.Func<Vector3, float> depth = p =>
        {
            Vector3 v = cam.worldToCameraMatrix.MultiplyPoint(p);
            Vector4 clip = cam.projectionMatrix * new Vector4(v.x, v.y, v.z, 1);
            return clip.z / clip.w;
        };
        Assert.Equal(-1f, depth(new Vector3(3, 0, 10)), 3);
        Assert.Equal(-1f, depth(new Vector3(-2, 0, 30)), 3);
        Assert.InRange(depth(new Vector3(0, -1, 10)), -1f, 1f);
        Assert.True(depth(new Vector3(0, 1, 10)) < -1f);
    }

    // WeltadexUtils.map: linear, unclamped, reversible, and the range's own minimum gives the target minimum
    // (no division by an empty range).
    [Theory]
    [InlineData(5, 0, 10, 100, 0, 50)]
    [InlineData(15, 0, 10, 0, 1, 1.5f)]
    [InlineData(3, 3, 3, 7, 9, 7)]
    public void MapIsLinearUnclampedAndSafeAtTheMinimum(float v, float a, float b, float c, float d, float expected)
    {
        Assert.Equal(expected, WeltadexUtils.map(v, a, b, c, d), 4);
    }

    // WeltadexUtils.isInCube: inside on every axis, strictly: a point on a face is outside.
    [Theory]
    [InlineData(0.99f, 1, -0.99f, true)]
    [InlineData(-1, 1, 0, false)]
    [InlineData(0, 0, 0, false)]
    [InlineData(0, 1, 1, false)]
    public void IsInCubeIsStrictOnEveryAxis(float x, float y, float z, bool inside)
    {
        Assert.Equal(inside, WeltadexUtils.isInCube(new Vector3(x, y, z), new Vector3(0, 1, 0), new Vector3(2, 2, 2)));
    }
}
