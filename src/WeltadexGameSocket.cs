/*
 * Connects the game to a Socket.io coop server, turns incoming text into parsed
 * WeltadexGameSocketObject messages that change the shared WeltadexGame state, and sends local
 * state back. Socket callbacks only queue text or set flags. Update on the main thread then moves
 * the server-check state machine forward and drains five static queues in a fixed order. Important
 * messages carry a guid: the sender resends them until a confirmReception with that guid arrives
 * or a timeout runs out, and the receiver confirms every copy but applies a guid only once while
 * it remembers it. The static queues exist only after Awake has run once.
 */
using UnityEngine;
using UnityScript.Lang;
using System;
using System.Globalization;
using SocketIOClient;
using Array = UnityScript.Lang.Array;

[System.Serializable]
public class WeltadexGameSocket : MonoBehaviour
{
	/// <summary>
	/// Awake reassigns it, destroying the earlier component (not its GameObject), so the instance
	/// whose Awake ran last is the one in use.
	/// </summary>
	[System.NonSerialized]
	public static WeltadexGameSocket gameSocket; //make this class singleton accesible over WeltadexGameSocket.gameSocket
	/// <summary>
	/// Reset to checkCoopServerAddressTimeout in Awake, on entering RequireWeltadexCoopServer and
	/// on completion. Update subtracts Time.deltaTime only in the two waiting states, and
	/// socketError zeroes it to force a failure.
	/// </summary>
	[System.NonSerialized]
	public static float checkCoopServerAddressTimeoutCountdown;
	/// <summary>
	/// Result handed to onCheckCoopServerAddress through SendMessageUpwards on the frame the state
	/// reaches Complete.
	/// </summary>
	[System.NonSerialized]
	public static bool checkCoopServerAddressSuccess;
	/// <summary>
	/// checkCoopServer sets TryConnect, the socket callbacks set RequireWeltadexCoopServer, and a
	/// "weltadexCoopServer=true" reply or a timeout sets Complete.
	/// </summary>
	[System.NonSerialized]
	public static CheckCoopServerAddressStates checkCoopServerAddress = CheckCoopServerAddressStates.None;
	/// <summary>
	/// Seconds allowed per waiting stage; at 60 frames per second, 3 gives about 180 frames before
	/// the check fails.
	/// </summary>
	[System.NonSerialized]
	public static float checkCoopServerAddressTimeout = 3f;
	/// <summary>
	/// Inspector default, copied into the static debug flag only when PlayerPrefs has no "debug"
	/// entry.
	/// </summary>
	public bool _debug;
	[System.NonSerialized]
	public static bool debug;
	public bool _warnings = true;
	[System.NonSerialized]
	public static bool warnings;
	/// <summary>
	/// Used only when PlayerPrefs holds no "coopServerAddress".
	/// </summary>
	public string _coopServerAddress = "http://localhost:3000/";
	[System.NonSerialized]
	public static string coopServerAddress;
	private SocketIOClient.Client socket;
	[System.NonSerialized]
	internal static bool connected;
	[System.NonSerialized]
	private static Array incomingSocketMessages;
	[System.NonSerialized]
	private static Array incomingWeltadexGameSocketObjects;
	[System.NonSerialized]
	private static Array outgoingWeltadexGameSocketObjects;
	[System.NonSerialized]
	private static Array incomingImportantLGSOs;
	[System.NonSerialized]
	private static Array outgoingImportantLGSOs;

	public virtual void Awake ()
	{
		// Unity's object-to-bool test, true only for an earlier instance that has not been
		// destroyed.
		if (gameSocket) {
			UnityEngine.Object.Destroy (gameSocket);
		}
		gameSocket = this;
		checkCoopServerAddressTimeoutCountdown = checkCoopServerAddressTimeout;
		// GetString returns an empty string for a missing key. Convert.ToBoolean accepts "True" or
		// "False" in any case and throws on other text. The one "debug" setting drives both flags.
		if (!String.IsNullOrEmpty (PlayerPrefs.GetString ("debug"))) {
			debug = Convert.ToBoolean (PlayerPrefs.GetString ("debug"));
			warnings = Convert.ToBoolean (PlayerPrefs.GetString ("debug"));
		}
		else {
			debug = _debug;
			warnings = _warnings;
		}
		if (!String.IsNullOrEmpty (PlayerPrefs.GetString ("coopServerAddress"))) {
			coopServerAddress = PlayerPrefs.GetString ("coopServerAddress");
		}
		else {
			coopServerAddress = _coopServerAddress;
		}
		// The queues are static and are created only once, so messages still pending survive when
		// a new instance replaces the old one.
		if (incomingSocketMessages == null) {
			incomingSocketMessages = new Array ();
		}
		if (incomingWeltadexGameSocketObjects == null) {
			incomingWeltadexGameSocketObjects = new Array ();
		}
		if (outgoingWeltadexGameSocketObjects == null) {
			outgoingWeltadexGameSocketObjects = new Array ();
		}
		if (incomingImportantLGSOs == null) {
			incomingImportantLGSOs = new Array (); 
		}
		if (outgoingImportantLGSOs == null) {
			outgoingImportantLGSOs = new Array ();
		}
	}

	public virtual void Start ()
	{
	}

	public virtual void Update ()
	{
		// The server check moves TryConnect → RequireWeltadexCoopServer → WaitForWeltadexCoopServer →
		// Complete → None. Each waiting stage is limited by checkCoopServerAddressTimeout.
		switch (checkCoopServerAddress) {
		// Stays here until a socket callback reports the connection open, or until the countdown
		// or socketError ends the check.
		case CheckCoopServerAddressStates.TryConnect:
			checkCoopServerAddressTimeoutCountdown -= Time.deltaTime;
			if (checkCoopServerAddressTimeoutCountdown <= 0) {
				checkCoopServerComplete (false);
			}
			break;
		case CheckCoopServerAddressStates.RequireWeltadexCoopServer:
			// Runs on the main thread, one frame after the socket callback changed the state. send
			// lets this request through while the state is RequireWeltadexCoopServer even outside
			// coop mode.
			checkCoopServerAddressTimeoutCountdown = checkCoopServerAddressTimeout;
			send ("require", "weltadexCoopServer");
			checkCoopServerAddress = CheckCoopServerAddressStates.WaitForWeltadexCoopServer;
			break;
		case CheckCoopServerAddressStates.WaitForWeltadexCoopServer:
			checkCoopServerAddressTimeoutCountdown -= Time.deltaTime;
			if (checkCoopServerAddressTimeoutCountdown <= 0) {
				checkCoopServerComplete (false);
			}
			break;
		// Complete lasts a single frame: the result is reported once and the machine goes back to
		// None.
		case CheckCoopServerAddressStates.Complete:
			SendMessageUpwards ("onCheckCoopServerAddress", checkCoopServerAddressSuccess);
			checkCoopServerAddress = CheckCoopServerAddressStates.None;
			break;
		}
		// Raw text is parsed before the parsed queue is drained, so a message that arrived before
		// this frame is applied in the same frame. Incoming messages are handled before outgoing
		// ones.
		processIncomingSocketMessages ();
		processIncomingWeltadexGameSocketObjects ();
		processOutgoingWeltadexGameSocketObjects ();
		processIncomingImportantLGSOs ();
		processOutgoingImportantLGSOs ();
	}

	public virtual void onPlaymodeStateChange ()
	{
	}

	public virtual void openSocket ()
	{
		// A client still connecting is closed first, so its events stop.
		if (socket != null) {
			socket.Close ();
		}
		// Each call builds a fresh client for the current coopServerAddress. The `as` casts pass
		// null when the arguments are not MessageEventArgs; socketOpened and
		// socketConnectionClosed do not read them.
		socket = new SocketIOClient.Client (coopServerAddress);
		socket.Opened += (sender, e) => socketOpened (sender, e as MessageEventArgs);
		socket.Message += socketMessage;
		socket.SocketConnectionClosed += (sender, e) => socketConnectionClosed (sender, e as MessageEventArgs);
		socket.Error += socketError;
		socket.Connect ();
	}

	public virtual void socketOpened (System.Object sender, MessageEventArgs e)
	{
		debugLog ("Socket.io connection to " + coopServerAddress + " established.");
		connected = true;
		if (checkCoopServerAddress == CheckCoopServerAddressStates.TryConnect) {
			checkCoopServerAddress = CheckCoopServerAddressStates.RequireWeltadexCoopServer;
		}
	}

	public virtual void socketMessage (System.Object sender, MessageEventArgs e)
	{
		// An "open" event arriving as a message has the same effect as the Opened event, so either
		// one marks the connection as up.
		if (e != null && e.Message.Event == "open") {
			debugLog ("Socket.io connection to " + coopServerAddress + " established.");
			connected = true;
			if (checkCoopServerAddress == CheckCoopServerAddressStates.TryConnect) {
				checkCoopServerAddress = CheckCoopServerAddressStates.RequireWeltadexCoopServer;
			}
		}
		if (e != null && e.Message.Event == "message") {
			// Pushed from the socket's thread while Update shifts on the main thread, so both lock.
			lock (incomingSocketMessages) {
				incomingSocketMessages.push(e.Message.MessageText);
			}
		}
	}

	/// <summary>
	/// Only the flag changes. A close during TryConnect is settled by the countdown in Update.
	/// </summary>
	public virtual void socketConnectionClosed (System.Object sender, MessageEventArgs e)
	{
		debugLog ("Socket.io connection closed!!");
		connected = false;
	}

	public virtual void socketError (System.Object sender, SocketIOClient.ErrorEventArgs e)
	{
		String serverNotAvailable = String.Empty;
		// Compares against the default message of a parameterless System.Exception and, on a
		// match, adds a hint about the server address.
		if (e.Exception.Message == "Exception of type 'System.Exception' was thrown.") {
			serverNotAvailable = "Server not available at " + coopServerAddress + "?";
		}
		debugLog ("Socket.io error: " + e.Exception.Message + " " + serverNotAvailable);
		// Like socketOpened, only the state is changed on the socket's thread: the countdown runs
		// out, so Update fails the check.
		if (checkCoopServerAddress == CheckCoopServerAddressStates.TryConnect) {
			checkCoopServerAddressTimeoutCountdown = 0;
		}
	}

	public virtual void closeSocket ()
	{
		// In Master mode the peers are first told coopGameMaster=false, which disables their join
		// button. Any exception, including one from Close on a socket that was never opened, is
		// only logged.
		try {
			if (WeltadexGame.coopMode == CoopModes.Master) {
				send ("coopGameMaster", false);
			}
			socket.Close ();
			connected = false;
			debugLog ("Socket.io connection closed.");
		} catch (Exception e) {
			debugLog ("Socket.io connection close error: " + e.Message);
		}
	}

	public virtual void checkCoopServerComplete (bool success)
	{
		// The countdown is reset here, ready for the next check. Update reports the result on the
		// following frame, and a failure also closes the socket. Called both from the Update
		// timeouts and from the weltadexCoopServer reply.
		checkCoopServerAddressTimeoutCountdown = checkCoopServerAddressTimeout;
		checkCoopServerAddressSuccess = success;
		checkCoopServerAddress = CheckCoopServerAddressStates.Complete;
		if (WeltadexGameMenu.menu && WeltadexGameMenu.menu.checkCoopServerActivityIndicator) {
			WeltadexGameMenu.menu.checkCoopServerActivityIndicator.hide ();
		}
		debugLog ("WeltadexCoopServer connection at " + coopServerAddress + " " + checkCoopServerAddressSuccess);
		if (!success) {
			closeSocket ();
		}
	}

	public virtual void processIncomingSocketMessages ()
	{
		if (incomingSocketMessages != null) lock (incomingSocketMessages) {
			// The counter is reset to 0 on every pass, so the loop always reads the head and
			// shifts it off; it runs until the queue is empty, and messages without "weltadexGame"
			// are dropped too.
			for (int i = 0; i < incomingSocketMessages.length; i = 0) {
				//leave the empty messages, to keep the server awake when playing in coop mode ;)
				if (incomingSocketMessages [i] != null && incomingSocketMessages [i].ToString().Contains("weltadexGame")) {
					// Example: "weltadexGame:axisHorizontal=0.5" becomes an object with
					// parameterName axisHorizontal and floatValue 0.5.
					incomingWeltadexGameSocketObjects.push (new WeltadexGameSocketObject ((string)incomingSocketMessages [i]));
				}
				if (incomingSocketMessages.length > 0) {
					incomingSocketMessages.shift ();
				}
			}
		}
	}

	public virtual void processIncomingWeltadexGameSocketObjects ()
	{
		// Reads the head and shifts it off until the queue is empty, in arrival order.
		for (int i = 0; i < incomingWeltadexGameSocketObjects.length; i = 0) {
			processIncomingGameSocketObject ((WeltadexGameSocketObject)incomingWeltadexGameSocketObjects [i]);
			incomingWeltadexGameSocketObjects.shift ();
		}
	}

	public virtual void processOutgoingWeltadexGameSocketObjects ()
	{
		// While disconnected the queue is left untouched for later frames. While connected, send
		// transmits straight away, so nothing is queued again.
		if (connected) {
			for (int i = 0; i < outgoingWeltadexGameSocketObjects.length; i = 0) {
				WeltadexGameSocketObject lgso = (WeltadexGameSocketObject)outgoingWeltadexGameSocketObjects [i];
				send (lgso);
				outgoingWeltadexGameSocketObjects.shift ();
			}
		}
	}

	public virtual void processOutgoingImportantLGSOs ()
	{
		// A pending message is first sent by sendImportant and then resent every resendIntervall
		// (0.1 s) until it is confirmed. resendTimeoutIn (3 s) only drops on frames without a
		// resend; once it reaches 0, the message is logged and removed.
		for (int i = 0; i < outgoingImportantLGSOs.length; i++) {
			WeltadexGameSocketObject lgso = (WeltadexGameSocketObject)outgoingImportantLGSOs [i];
			if (!lgso.confirmed && lgso.resendIn <= 0 && lgso.resendTimeoutIn > 0) {
				send (lgso);
				lgso.resetResend ();
			}
			else if (lgso.resendTimeoutIn <= 0) {
				warningLog ("Timeout for important message, no confirmation received: " + lgso.socketMessage);
				// Removed without being marked as confirmed.
				removeOutgoingImportantLGSO (lgso.guid, false);
			}
			else {
				lgso.resendIn -= Time.deltaTime;
				lgso.resendTimeoutIn -= Time.deltaTime;
			}
		}
	}

	public virtual void processIncomingImportantLGSOs ()
	{
		// A remembered guid is forgotten after confirmationTimeOut (1 s) with no repeated copy;
		// every repeated copy resets that time.
		for (int i = 0; i < incomingImportantLGSOs.length; i++) {
			WeltadexGameSocketObject lgso = (WeltadexGameSocketObject)incomingImportantLGSOs [i];
			if (lgso.confirmationTimeOutIn <= 0) {
				removeIncomingImportantLGSO(lgso.guid);
			}
			else {
				lgso.confirmationTimeOutIn -= Time.deltaTime;
			}
		}
	}

	public virtual void processIncomingGameSocketObject (WeltadexGameSocketObject weltadexGameSocketObject)
	{
		debugLog ("Socket received: " + weltadexGameSocketObject.socketMessage);
		// Ordinary messages are always applied. An important one is applied only if its guid is
		// not already remembered. Unknown parameter names match no case and do nothing.
		if (!weltadexGameSocketObject.important || (weltadexGameSocketObject.important && getIncomingImportantLGSO(weltadexGameSocketObject.guid) == null)) {
			switch (weltadexGameSocketObject.parameterName) {
			case "confirmReception":
				// The value of a confirmReception is the guid being confirmed, read through
				// intValue.
				removeOutgoingImportantLGSO (weltadexGameSocketObject.intValue, true);
				break;
			case "coopCharSlave":
				// The master sets WeltadexGame.coopChar to the other of the two characters. For
				// example, a value of "Weltadex" gives Ezzil. It then hides the wait overlay and
				// clears sendCoopMasterTrue.
				if (WeltadexGame.coopMode == CoopModes.Master) {
					if (weltadexGameSocketObject.stringValue == System.Enum.GetName (typeof(Chars), Chars.Weltadex)) {
						WeltadexGame.coopChar = Chars.Ezzil;
					}
					else if (weltadexGameSocketObject.stringValue == System.Enum.GetName (typeof(Chars), Chars.Ezzil)) {
						WeltadexGame.coopChar = Chars.Weltadex;
					}
					WeltadexGame.generalInterface.hud.waitForCoopOverlay.gameObject.SetActive (false);
					WeltadexGame.sendCoopMasterTrue = false;
				}
				break;
			case "coopGameMaster":
				// True enables joining and, for a slave with a running controller, the restart
				// buttons; false only disables joining.
				if (weltadexGameSocketObject.boolValue) {
					if (WeltadexGame.controller && WeltadexGame.coopMode == CoopModes.Slave && WeltadexGame.gameOverState == GameOverStates.Completed) {
						WeltadexGame.generalInterface.hud.restart.setEnabled (true);
					}
					if (WeltadexGame.controller && WeltadexGame.coopMode == CoopModes.Slave) {
						WeltadexGame.generalInterface.hud.gameWonRestart.setEnabled (true);
					}
					WeltadexGameMenu.menu.joinCoopGame.setEnabled (true);
				}
				else {
					WeltadexGameMenu.menu.joinCoopGame.setEnabled (false);
				}
				break;
			case "weltadexCoopServer":
				switch(weltadexGameSocketObject.stringValue){
				// Only "true" is acted on, and only while the check is still waiting, so a reply
				// that comes after the timeout is ignored.
				case "true":
					if(checkCoopServerAddress == CheckCoopServerAddressStates.WaitForWeltadexCoopServer){
						checkCoopServerComplete(true);
					}
					break;
				}
				break;
			case "require":
				switch(weltadexGameSocketObject.stringValue){
				// A slave asks for initData and the master answers with its current state through
				// sendInitData.
				case "initData":
					if(WeltadexGame.coopMode == CoopModes.Master){
						sendInitData();
					}
					break;
				}
				break;
			case "axisHorizontal":
				// The value is applied only when WeltadexGame.currentChar differs from
				// WeltadexGame.coopChar.
				if (WeltadexGame.currentChar != WeltadexGame.coopChar) {
					WeltadexGame.playerController.inputHor = weltadexGameSocketObject.floatValue;
				}
				break;
			case "axisVertical":
				if (WeltadexGame.currentChar != WeltadexGame.coopChar) {
					WeltadexGame.playerController.inputVer = weltadexGameSocketObject.floatValue;
				}
				break;
			case "gameWon":
				if (WeltadexGame.coopMode == CoopModes.Slave && weltadexGameSocketObject.boolValue) {
					WeltadexGame.gameWon ();
				}
				break;
			case "gameOver":
				if (WeltadexGame.coopMode == CoopModes.Slave && weltadexGameSocketObject.boolValue) {
					WeltadexGame.gameOverStart ();
				}
				break;
			case "weltadexHealth":
				// Slave-only cases take state the master sends; cases allowed for any coop mode
				// are applied on both sides.
				if (WeltadexGame.coopMode == CoopModes.Slave) {
					WeltadexGame.setWeltadexHealth (weltadexGameSocketObject.floatValue);
				}
				break;
			case "ezzilHealth":
				if (WeltadexGame.coopMode == CoopModes.Slave) {
					WeltadexGame.setEzzilHealth (weltadexGameSocketObject.floatValue);
				}
				break;
			case "weltadexSpell":
				if (WeltadexGame.coopMode != CoopModes.None) {
					WeltadexGame.reloadables.weltadexSpell.setNormalizedReload (weltadexGameSocketObject.floatValue);
				}
				break;
			case "ezzilSpecialAttack":
				if (WeltadexGame.coopMode != CoopModes.None) {
					WeltadexGame.reloadables.ezzilSpecialAttack.setNormalizedReload (weltadexGameSocketObject.floatValue);
				}
				break;
			case "weltadexSpellReloaded":
				if (WeltadexGame.coopMode == CoopModes.Slave) {
					WeltadexGame.reloadables.weltadexSpell.reloaded = weltadexGameSocketObject.boolValue;
				}
				break;
			case "ezzilSpecialAttackReloaded":
				if (WeltadexGame.coopMode == CoopModes.Slave) {
					WeltadexGame.reloadables.ezzilSpecialAttack.reloaded = weltadexGameSocketObject.boolValue;
				}
				break;
			case "lightOfDreamsBlue":
				if(WeltadexGame.coopMode == CoopModes.Slave){
					WeltadexGame.setLightOfDreamsBlue (weltadexGameSocketObject.floatValue);
				}
				break;
			case "lightOfDreamsGreen":
				if(WeltadexGame.coopMode == CoopModes.Slave){
					WeltadexGame.setLightOfDreamsGreen (weltadexGameSocketObject.floatValue);
				}
				break;
			case "lightOfDreamsRed":
				if(WeltadexGame.coopMode == CoopModes.Slave){
					WeltadexGame.setLightOfDreamsRed (weltadexGameSocketObject.floatValue);
				}
				break;
			case "lightOfDreamsViolett":
				if(WeltadexGame.coopMode == CoopModes.Slave){
					WeltadexGame.setLightOfDreamsViolett (weltadexGameSocketObject.floatValue);
				}
				break;
			case "lightOfDreamsYellow":
				if(WeltadexGame.coopMode == CoopModes.Slave){
					WeltadexGame.setLightOfDreamsYellow (weltadexGameSocketObject.floatValue);
				}
				break;
			case "playerAttack":
				if (WeltadexGame.coopMode != CoopModes.None) {
					WeltadexGame.playerController.playerAttack.intParameter = weltadexGameSocketObject.intValue;
				}
				break;
			case "playerDamage":
				if (WeltadexGame.coopMode == CoopModes.Slave) {
					WeltadexGame.playerController.playerDamage.intParameter = weltadexGameSocketObject.intValue;
				}
				break;
			case "playerSpell":
				if (WeltadexGame.coopMode != CoopModes.None) {
					WeltadexGame.playerController.playerSpell.intParameter = weltadexGameSocketObject.intValue;
				}
				break;
			case "playerSpecialAttack":
				if (WeltadexGame.coopMode != CoopModes.None) {
					WeltadexGame.playerController.playerSpecialAttack.intParameter = weltadexGameSocketObject.intValue;
				}
				break;
			case "playerCombo":
				if (WeltadexGame.coopMode != CoopModes.None) {
					WeltadexGame.playerController.playerCombo.intParameter = weltadexGameSocketObject.intValue;
				}
				break;
			case "playerDeath":
				if (WeltadexGame.coopMode == CoopModes.Slave) {
					WeltadexGame.playerController.playerDeath.boolParameter = weltadexGameSocketObject.boolValue;
				}
				break;
			case "currentChar":
			case "coopPlayerSwitchTo":
				// Both names trigger a switch when the named character differs from the current
				// one. For example, with current Weltadex a value of "Ezzil" sets playerSwitch.
				// The currentChar value from sendInitData is the enum name.
				if (WeltadexGame.coopMode != CoopModes.None && System.Enum.GetName (typeof(Chars), WeltadexGame.currentChar) != weltadexGameSocketObject.stringValue) {
					WeltadexGame.playerController.playerSwitch.boolParameter = true;
				}
				break;
			case "coopPlayerSwitchToComplete":
				// IsDefined makes sure Enum.Parse, which throws on unknown names, only receives a
				// valid Chars name.
				if (WeltadexGame.coopMode != CoopModes.None && weltadexGameSocketObject.stringValue != null && System.Enum.IsDefined (typeof(Chars), weltadexGameSocketObject.stringValue)) {
					WeltadexGame.coopPlayerSwitchToComplete ((Chars)System.Enum.Parse (typeof(Chars), weltadexGameSocketObject.stringValue));
				}
				break;
			case "playerJump":
				if (WeltadexGame.coopMode != CoopModes.None) {
					WeltadexGame.playerController.playerJump.boolParameter = weltadexGameSocketObject.boolValue;
				}
				break;
			case "playerSpeed":
				if (WeltadexGame.coopMode == CoopModes.Slave) {
					WeltadexGame.playerController.playerSpeed = weltadexGameSocketObject.floatValue;
				}
				break;
			case "mainDirectionalLightEulerAngles":
				if (WeltadexGame.coopMode == CoopModes.Slave) {
					WeltadexMainDirectionalLight.setEulerAngles (weltadexGameSocketObject.vector3Value);
				}
				break;
			}
			// The guid is recorded only after the message has been applied, so later copies skip
			// the switch above.
			if (weltadexGameSocketObject.important) {
				incomingImportantLGSOs.push (weltadexGameSocketObject);
			}
		}
		// A confirmation goes out for every copy, since a repeated copy means the sender has not
		// yet seen one. The remembered record's timeout is renewed so it outlives the repeats.
		if (weltadexGameSocketObject.important) {
			send ("confirmReception", weltadexGameSocketObject.guid);
			WeltadexGameSocketObject io = getIncomingImportantLGSO (weltadexGameSocketObject.guid);
			if (io != null) {
				io.resetConfirmationTimeout ();
			}
		}
	}

	public virtual void sendInitData ()
	{
		// Sent as ordinary messages. Convert.ToString with the invariant culture writes floats
		// with a dot, enums as names and bools as "True"/"False", which parseMainParameter matches
		// after lowercasing.
		send ("weltadexHealth", WeltadexGame.health.weltadex);
		send ("ezzilHealth", WeltadexGame.health.ezzil);
		send ("currentChar", WeltadexGame.currentChar);
		send ("weltadexSpellReloaded", WeltadexGame.reloadables.weltadexSpell.reloaded);
		send ("ezzilSpecialAttackReloaded", WeltadexGame.reloadables.ezzilSpecialAttack.reloaded);
		send ("lightOfDreamsBlue", WeltadexGame.lightOfDreams.blue);
		send ("lightOfDreamsGreen", WeltadexGame.lightOfDreams.green);
		send ("lightOfDreamsRed", WeltadexGame.lightOfDreams.red);
		send ("lightOfDreamsViolett", WeltadexGame.lightOfDreams.violett);
		send ("lightOfDreamsYellow", WeltadexGame.lightOfDreams.yellow);
		WeltadexMainDirectionalLight.sendCoopSlaveLightRotation ();
	}

	public static void send (WeltadexGameSocketObject messageObject)
	{
		// Outside coop mode, messages are dropped unless the server check is in
		// RequireWeltadexCoopServer.
		if (WeltadexGame.coopMode != CoopModes.None || checkCoopServerAddress == CheckCoopServerAddressStates.RequireWeltadexCoopServer) {
			if (gameSocket && connected) {
				if (messageObject.important) {
					debugLog ("Socket send important: " + messageObject.socketMessage);
				}
				else {
					debugLog ("Socket send: " + messageObject.socketMessage);
				}
				gameSocket.socket.Send (messageObject.socketMessage);
			}
			else if(!messageObject.important){
				outgoingWeltadexGameSocketObjects.push (messageObject);
				debugLog ("Socket message stored till socket gets connected: " + messageObject.socketMessage);
			}
		}
	}

	public static void send (System.String name, System.Object val)
	{
		// Example: send("weltadexHealth", 0.75f) sends "weltadexGame:weltadexHealth=0.75".
		send (new WeltadexGameSocketObject (name, Convert.ToString (val, CultureInfo.InvariantCulture)));
	}

	public static void sendImportant (System.String name, System.Object val)
	{
		// Stored before the first send, so the resend loop picks it up even when this immediate
		// send is dropped.
		WeltadexGameSocketObject messageObject = new WeltadexGameSocketObject (name, Convert.ToString (val, CultureInfo.InvariantCulture), true);
		outgoingImportantLGSOs.push (messageObject);
		messageObject.stored = true;
		debugLog ("Important socket message stored till confirmation: " + messageObject.socketMessage);
		send (messageObject);
	}

	public static WeltadexGameSocketObject getIncomingImportantLGSO (System.Int32 guid)
	{
		WeltadexGameSocketObject lgso = null;
		// Linear search by guid; returns null when no remembered message has that guid.
		foreach (WeltadexGameSocketObject o in incomingImportantLGSOs) {
			if (o.guid == guid) {
				lgso = o;
				break;
			}
		}
		return lgso;
	}

	public static void removeIncomingImportantLGSO(System.Int32 guid){
		// Removes the first match only; an unknown guid does nothing.
		for (int i = 0; i < incomingImportantLGSOs.length; i++) {
			WeltadexGameSocketObject o = (WeltadexGameSocketObject)incomingImportantLGSOs[i];
			if(o.guid == guid){
				incomingImportantLGSOs.RemoveAt(i);
				break;
			}
		}
	}

	public static void removeOutgoingImportantLGSO (System.Int32 guid, System.Boolean confirm)
	{
		// An unknown guid, such as one already timed out or confirmed twice, changes nothing.
		for (int i = 0; i < outgoingImportantLGSOs.length; i++) {
			WeltadexGameSocketObject o = (WeltadexGameSocketObject)outgoingImportantLGSOs[i];
			if (o.guid == guid) {
				if (confirm) {
					o.confirmed = true;
				}
				outgoingImportantLGSOs.RemoveAt (i);
				break;
			}
		}
		
	}

	public static void connect (System.String _coopServerAddress)
	{
		// Address precedence: the argument, then PlayerPrefs, then the current value.
		coopServerAddress = PlayerPrefs.GetString ("coopServerAddress", coopServerAddress);
		if (_coopServerAddress != null) {
			coopServerAddress = _coopServerAddress;
		}
		// When not connected, a fresh client is opened, and openSocket closes any client still
		// connecting. When connected, the socket is closed and reopened so a changed address takes
		// effect.
		if (gameSocket && !connected) {
			gameSocket.openSocket ();
		}
		else if (gameSocket && connected) {
			gameSocket.closeSocket ();
			gameSocket.openSocket ();
		}
	}

	public static void connect ()
	{
		connect (null);
	}


	public static void close ()
	{
		// Does nothing unless a connection is open.
		if (gameSocket && connected) {
			gameSocket.closeSocket ();
		}
	}

	public static void checkCoopServer (System.String _coopServerAddress)
	{
		// Set before connecting, so the open callback finds TryConnect and moves the check
		// forward.
		checkCoopServerAddress = CheckCoopServerAddressStates.TryConnect;
		connect (_coopServerAddress);
	}

	public static void debugLog (System.String str)
	{
		if (debug) {
			print ("WeltadexGameSocket: " + str);
		}
	}

	public static void warningLog (System.String str)
	{
		if (warnings) {
			Debug.LogWarning ("WeltadexGameSocket: " + str);
		}
	}
}
