// Coop tests: the coop server check from the menu and the host's and the guest's exchange
// through the coop server stand-in, then the message rules they rest on. The server
// (stubs/coop-server) runs once for the class; the other player is the test itself, a raw Socket.IO
// client (NuGet SocketIOClient 3.0.6) on the same server, since one process runs only one game.
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading.Tasks;
using SocketIOClient;
using UnityEngine;
using Xunit;

/// <summary>The coop server stand-in on a free port of this machine, killed when the class is done.</summary>
public sealed class CoopServer : IDisposable
{
    /// <summary>
    /// Asked from the system before the constructor body runs. The constructor passes it to the
    /// server in PORT.
    /// </summary>
    public readonly int port = CoopTests.FreePort();
    /// <summary>
    /// The trailing slash is part of the address that the menu field is given, that Partner
    /// connects to, and that the check test expects to find saved in the prefs.
    /// </summary>
    public string address { get { return "http://localhost:" + port + "/"; } }
    readonly Process process;

    public CoopServer()
    {
        string root = AppContext.BaseDirectory;
        // Climbs from the test binary's folder until a folder holds stubs/coop-server/server.js.
        // TrimEnd is needed because BaseDirectory ends with a separator, and GetDirectoryName of
        // "a/b/" is "a/b", which would not go up. At the filesystem root GetDirectoryName gives
        // null, which ends the loop.
        while (root != null && !File.Exists(Path.Combine(root, "stubs", "coop-server", "server.js")))
            root = Path.GetDirectoryName(root.TrimEnd(Path.DirectorySeparatorChar));
        Assert.True(root != null, "no stubs/coop-server above " + AppContext.BaseDirectory);
        var info = new ProcessStartInfo("node", "server.js")
        {
            WorkingDirectory = Path.Combine(root, "stubs", "coop-server"),
            RedirectStandardOutput = true,
            RedirectStandardError = true,
            UseShellExecute = false,
        };
        info.Environment["PORT"] = port.ToString();
        // Completed by the output handler on the reader thread. TrySetResult is used because
        // several lines may contain "listening" and only the first may set it.
        var listening = new TaskCompletionSource<bool>();
        process = Process.Start(info);
        process.OutputDataReceived += (s, e) => { if (e.Data != null && e.Data.Contains("listening")) listening.TrySetResult(true); };
        // The error stream is redirected, so it is read and dropped. An unread pipe could fill and
        // stall the child.
        process.ErrorDataReceived += (s, e) => { };
        process.BeginOutputReadLine();
        process.BeginErrorReadLine();
        // Blocks up to 10 s for the "listening" line. On timeout the child is killed before
        // throwing, so a failed start leaves no node process behind.
        if (!listening.Task.Wait(10000))
        {
            Dispose();
            throw new InvalidOperationException("the coop server did not start (did `npm ci` run in stubs/coop-server?)");
        }
    }

    public void Dispose()
    {
        try
        {
            // Kill(true) ends the whole process tree. Any exception, such as the process exiting
            // between the check and the kill, is swallowed so the handle is still released.
            if (!process.HasExited) process.Kill(true);
            process.WaitForExit(5000);
        }
        catch (Exception) { }
        process.Dispose();
    }
}

/// <summary>The other player: a raw Socket.IO client that sees what the game sends and sends as a partner would.</summary>
sealed class Partner : IDisposable
{
    /// <summary>
    /// Send adds this prefix, and Count, Has and Guid match with it, so callers write messages
    /// without it.
    /// </summary>
    const string Prefix = "weltadexGame:";
    readonly SocketIO socket;
    readonly ConcurrentQueue<string> received = new ConcurrentQueue<string>();

    public Partner(string address)
    {
        // With reconnection off, a dropped connection stays dropped instead of being hidden by a
        // retry.
        socket = new SocketIO(address, new SocketIOOptions { Reconnection = false });
        // The handler runs on the client's threads while the test thread reads, hence the
        // concurrent queue. Only the event's first value is kept, as a string.
        socket.On("message", r => received.Enqueue(r.GetValue<string>()));
        // Connection starts on the thread pool without being awaited. The loop below polls
        // Connected every 10 ms for up to 5 s.
        Task.Run(() => socket.ConnectAsync());
        var clock = Stopwatch.StartNew();
        while (!socket.Connected && clock.ElapsedMilliseconds < 5000) System.Threading.Thread.Sleep(10);
        Assert.True(socket.Connected, "the partner could not connect to " + address);
    }

    /// <summary>Sends "weltadexGame:" + each message, in order.</summary>
    public void Send(params string[] messages)
    {
        // Each emit is waited for, up to 3 s, before the next starts, so messages leave in the
        // order given.
        foreach (string m in messages) Assert.True(Task.Run(() => socket.EmitAsync("message", Prefix + m)).Wait(3000));
    }

    /// <summary>
    /// An exact match. "confirmReception=1234567" counts only that text, and a message with
    /// ";guid=…" appended does not count for its bare form.
    /// </summary>
    public int Count(string message) { return received.Count(m => m == Prefix + message); }
    public bool Has(string message) { return Count(message) > 0; }

    /// <summary>The guid of the first important message "name=value;guid=N" received, or null.</summary>
    public string Guid(string message)
    {
        string m = received.FirstOrDefault(r => r.StartsWith(Prefix + message + ";guid="));
        // The text after the last '='. For "weltadexGame:require=initData;guid=42" that is "42".
        return m == null ? null : m.Substring(m.LastIndexOf('=') + 1);
    }

    public void Dispose()
    {
        // The disconnect gets at most 1 s and may fail on a broken socket. Dispose still runs.
        try { Task.Run(() => socket.DisconnectAsync()).Wait(1000); } catch (Exception) { }
        socket.Dispose();
    }
}

/// <summary>
/// xUnit builds one CoopServer for the whole class but a new CoopTests, with its constructor and
/// Dispose, for each test.
/// </summary>
public class CoopTests : GameTest, IClassFixture<CoopServer>, IDisposable
{
    readonly CoopServer server;
    readonly WeltadexGameMenu menu;

    public CoopTests(CoopServer server)
    {
        this.server = server;
        ResetSocket();
        // Read after the base constructor has loaded mainMenu and run two frames.
        menu = WeltadexGameMenu.menu;
    }

    /// <summary>
    /// CoopTests lists IDisposable itself, so the interface maps to this method rather than to
    /// GameTest.Dispose. It therefore has to call base.Dispose.
    /// </summary>
    public new void Dispose()
    {
        // Undoes the de-DE culture the guest test sets, so it does not carry into later tests.
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        // The Unity object test skips closing when no socket object exists in this test's scene.
        if (WeltadexGameSocket.gameSocket) WeltadexGameSocket.gameSocket.closeSocket();
        ResetSocket();
        base.Dispose();
    }

    /// <summary>The socket's state is static: start as a fresh process would.</summary>
    static void ResetSocket()
    {
        // Swaps each private static queue for an empty Array by name. If a field is renamed,
        // GetField gives null and SetValue throws.
        foreach (string queue in new[] { "incomingSocketMessages", "incomingWeltadexGameSocketObjects", "outgoingWeltadexGameSocketObjects", "incomingImportantLGSOs", "outgoingImportantLGSOs" })
            typeof(WeltadexGameSocket).GetField(queue, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, new UnityScript.Lang.Array());
        WeltadexGameSocket.connected = false;
        WeltadexGameSocket.checkCoopServerAddress = CheckCoopServerAddressStates.None;
        WeltadexGame.coopMode = CoopModes.None;
    }

    /// <summary>
    /// Port 0 lets the system pick. The listener stops at once, so the port is free but not
    /// reserved. That is enough for the server and for the "closed" address nobody listens on.
    /// </summary>
    public static int FreePort()
    {
        var l = new TcpListener(IPAddress.Loopback, 0);
        l.Start();
        int port = ((IPEndPoint)l.LocalEndpoint).Port;
        l.Stop();
        return port;
    }

    /// <summary>
    /// Runs frames at 60 a second, as the engine does (or as fast as they go when nothing is to come
    /// from outside), until the condition holds or the seconds have passed.
    /// </summary>
    static bool Until(Func<bool> condition, double seconds = 5, bool realTime = true)
    {
        // The deadline is on the Stopwatch, real time, whether or not frames are paced. Unpaced, 5
        // s can hold far more than 300 frames.
        var clock = Stopwatch.StartNew();
        Host.realTime = realTime;
        try
        {
            // The condition is checked before each frame, so when it holds on entry no frame runs.
            while (!condition())
            {
                if (clock.Elapsed.TotalSeconds > seconds) return false;
                Host.Frame();
            }
            return true;
        }
        finally { Host.realTime = false; }
    }

    void CheckServer()
    {
        Run("input coopServerAddress " + server.address);
        // A tick at alpha 1 is the menu's sign the check found the server. Coop buttons depend on
        // it.
        Assert.True(Until(() => menu.coopServerCheckBoxCheck.alpha == 1), "no tick for " + server.address);
    }

    /// <summary>The host announces its game; the guest opens the character choice and picks a hero.</summary>
    void Join(Partner host, string hero)
    {
        host.Send("coopGameMaster=True");
        // The join button is enabled only once the host's announcement has arrived.
        Assert.True(Until(() => menu.joinCoopGame.GetComponent<UIButton>().isEnabled));
        Run("click joinCoopGame\nwait 0.5\nclick joinAs" + hero);
    }

    // ---------------- the coop server check ----------------

    [Theory]
    [InlineData("server", true)]   // the coop server answers
    [InlineData("closed", false)]  // nothing listens: the connection fails
    [InlineData("silent", false)]  // it accepts but never answers: the check times out
    public void CoopServerCheckShowsTickOrCross(string at, bool found)
    {
        // Started but never accepting. The system completes the TCP handshake, yet no reply ever
        // comes.
        var silent = new TcpListener(IPAddress.Loopback, 0);
        silent.Start();
        try
        {
            string address = at == "server" ? server.address
                : "http://127.0.0.1:" + (at == "silent" ? ((IPEndPoint)silent.LocalEndpoint).Port : FreePort()) + "/";
            float start = Time.time;
            Run("input coopServerAddress " + address);

            // For "silent" the frames run unpaced, so the check's game-time timeout is reached
            // quickly. The other cases pace frames so the real network answer can arrive.
            Assert.True(Until(() => menu.coopServerCheckBoxCheck.alpha == 1 || menu.coopServerCheckBoxCross.alpha == 1, 8, at != "silent"));
            Assert.Equal(found ? 1 : 0, menu.coopServerCheckBoxCheck.alpha);
            Assert.Equal(found ? 0 : 1, menu.coopServerCheckBoxCross.alpha);
            Assert.Equal(found, menu.newCoopGame.GetComponent<UIButton>().isEnabled);
            // The base constructor deleted the prefs file, so only an address that passed the
            // check can be found saved.
            Assert.Equal(found ? address : "", PlayerPrefs.GetString("coopServerAddress"));
            // Only the silent case lasts the whole timeout. The others end on an answer or a
            // refused connection.
            Assert.Equal(at == "silent", Time.time - start >= WeltadexGameSocket.checkCoopServerAddressTimeout);
        }
        finally { silent.Stop(); }
    }

    // ---------------- coop play ----------------

    [Fact]
    public void HostTakesTheOtherHeroAndAnswersTheGuestsInitRequest()
    {
        // The guest connects first, so it is listening when the game announces its game.
        using var guest = new Partner(server.address);
        CheckServer();
        Run("click newCoopGame");
        Assert.True(Until(() => guest.Has("coopGameMaster=True")));
        Assert.Equal(CoopModes.Master, WeltadexGame.coopMode);
        Assert.True(WeltadexGame.generalInterface.hud.waitForCoopOverlay.gameObject.activeSelf);

        // The two guid-carrying messages are important and expect confirmations. axisHorizontal
        // has no guid and gets none.
        guest.Send("coopCharSlave=Weltadex;guid=1234567", "require=initData;guid=7654321", "axisHorizontal=1");
        // Both guids are confirmed, and the answer to the init request carries the light's angles.
        Assert.True(Until(() => guest.Has("confirmReception=7654321") && guest.Has("mainDirectionalLightEulerAngles=(50.0, 330.0, 0.0)")));
        Assert.True(guest.Has("confirmReception=1234567"));
        Assert.True(Until(() => WeltadexGame.player.transform.position.x > 0.5f), "the guest's hero does not walk");
        // The guest chose Weltadex, so the host is left with Ezzil.
        Assert.Equal(Chars.Ezzil, WeltadexGame.coopChar);
        Assert.False(WeltadexGame.generalInterface.hud.waitForCoopOverlay.gameObject.activeSelf);
        foreach (string init in new[] { "weltadexHealth=100", "ezzilHealth=120", "weltadexSpellReloaded=True", "ezzilSpecialAttackReloaded=True",
                                        "lightOfDreamsBlue=0", "lightOfDreamsGreen=0", "lightOfDreamsRed=0", "lightOfDreamsViolett=0", "lightOfDreamsYellow=0" })
            Assert.True(guest.Has(init), "no " + init);
    }

    [Fact]
    public void GuestJoinsAndPlaysWhatTheHostSends()
    {
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");   // a decimal comma: numbers still travel with a dot
        using var host = new Partner(server.address);
        CheckServer();
        // Before any host has announced, the click does nothing: coopMode stays 0 in the prefs.
        Run("click joinAsEzzil");   // the choice is off screen until a host announced its game
        Assert.Equal(0, PlayerPrefs.GetInt("coopMode"));
        Join(host, "Ezzil");
        Assert.True(Until(() => host.Guid("coopCharSlave=Ezzil") != null && host.Guid("require=initData") != null));
        Assert.Equal(CoopModes.Slave, WeltadexGame.coopMode);

        // The last two messages share guid 1234567. Both get a confirmation (count 2), but only
        // the first is applied, so blue is 2, not 9.
        host.Send("confirmReception=" + host.Guid("coopCharSlave=Ezzil"), "confirmReception=" + host.Guid("require=initData"),
            "weltadexHealth=40.5", "ezzilHealth=50", "lightOfDreamsRed=3", "weltadexSpellReloaded=False", "ezzilSpecialAttackReloaded=False",
            "mainDirectionalLightEulerAngles=(10.0, 20.0, 30.0)",
            "lightOfDreamsBlue=2;guid=1234567", "lightOfDreamsBlue=9;guid=1234567");
        // Messages without a guid are never confirmed, so red reaching 3 is the sign they have
        // been applied.
        Assert.True(Until(() => host.Count("confirmReception=1234567") == 2 && WeltadexGame.lightOfDreams.red == 3));
        Assert.Equal(40.5f, WeltadexGame.health.weltadex);
        Assert.Equal(50, WeltadexGame.health.ezzil);
        Assert.Equal(3, WeltadexGame.lightOfDreams.red);
        Assert.Equal(2, WeltadexGame.lightOfDreams.blue);
        Assert.Equal("2", WeltadexGame.generalInterface.hud.lightOfDreamsBlue.text);
        Assert.False(WeltadexGame.reloadables.weltadexSpell.reloaded);
        Assert.False(WeltadexGame.reloadables.ezzilSpecialAttack.reloaded);
        Assert.Equal("(10.0, 20.0, 30.0)", WeltadexMainDirectionalLight.mainLight.transform.eulerAngles.ToString());

        host.Send("currentChar=Ezzil");
        Assert.True(Until(() => WeltadexGame.currentChar == Chars.Ezzil), "the guest does not take the host's hero");
        // Five frames with the guest's own input, which it sends on to the host.
        Run("frames 5 Horizontal=0.5");
        Assert.True(Until(() => host.Has("axisHorizontal=0.5")), "the guest's own hero's axis is not sent");

        host.Send("gameWon=true;guid=2345678");
        Assert.True(Until(() => WeltadexGame.generalInterface.hud.gameWonOverlay.gameObject.activeSelf));
    }

    // ---------------- rules ----------------

    [Theory]
    [InlineData("weltadexGame:weltadexHealth=40", "weltadexHealth", false, 0, 40f, false, 0f)]
    [InlineData("weltadexGame:playerAttack=2;guid=1234567", "playerAttack", true, 1234567, 2f, false, 0f)]
    [InlineData("weltadexGame:gameWon=True;guid=7654321", "gameWon", true, 7654321, 0f, true, 0f)]
    [InlineData("weltadexGame:mainDirectionalLightEulerAngles=(1.0, 2.0, 3.0)", "mainDirectionalLightEulerAngles", false, 0, 0f, false, 2f)]
    [InlineData("weltadexGame:weltadexHealth=40;guid", "weltadexHealth", false, 0, 0f, false, 0f)]   // too few parts: not important
    [InlineData("weltadexGame:weltadexHealth", null, false, 0, 0f, false, 0f)]   // too few parts: no message
    public void SocketMessagesAreParsed(string text, string name, bool important, int guid, float number, bool flag, float vectorY)
    {
        // The cases run: weltadexHealth=40 gives 40 and no guid. A third ";" part with a guid
        // makes the message important. "True" sets boolValue, and a "(x, y, z)" value fills
        // vector3Value. A bare ";guid" is not important, and without "=" there is no name.
        var o = new WeltadexGameSocketObject(text);
        Assert.Equal(name, o.parameterName);
        Assert.Equal(important, o.important);
        Assert.Equal(guid, o.guid);
        Assert.Equal(number, o.floatValue);
        Assert.Equal(flag, o.boolValue);
        // Only the vector case passes a nonzero y, so the vector is checked only there.
        if (vectorY != 0) Assert.Equal(new Vector3(1, vectorY, 3), o.vector3Value);
    }

    [Fact]
    public void ImportantMessagesAreResentUntilConfirmedOrTimedOut()
    {
        using var host = new Partner(server.address);
        CheckServer();
        Join(host, "Weltadex");
        // Two copies of the same guid show the character choice is being resent while unconfirmed.
        Assert.True(Until(() => host.Count("coopCharSlave=Weltadex;guid=" + host.Guid("coopCharSlave=Weltadex")) >= 2 && host.Guid("require=initData") != null));
        string charGuid = host.Guid("coopCharSlave=Weltadex"), initGuid = host.Guid("require=initData");
        host.Send("confirmReception=" + charGuid);

        // Unconfirmed, the init request goes on for its timeout (3 s of resends every 0.1 s), then stops.
        Until(() => false, 0.5);
        // Unpaced, 240 frames are 4 s of game time at 60 a second, longer than the 3 s timeout.
        Host.Frames(240);
        Until(() => false, 0.5);
        int charCopies = host.Count("coopCharSlave=Weltadex;guid=" + charGuid), initCopies = host.Count("require=initData;guid=" + initGuid);
        Until(() => false, 0.3);
        // With the counts unchanged after a further 0.3 s, resending has stopped for both
        // messages.
        Assert.Equal(charCopies, host.Count("coopCharSlave=Weltadex;guid=" + charGuid));
        Assert.Equal(initCopies, host.Count("require=initData;guid=" + initGuid));
        Assert.InRange(charCopies, 2, 10);
        // 3 s of resends every 0.1 s is 30 copies, plus the first send, which makes 31.
        Assert.InRange(initCopies, 10, 31);
    }
}
