/*
 * Holds one game message in the text form "weltadexGame:name=value", optionally followed by
 * ";guid=number" when the message needs confirmation. The constructors either build that text from
 * a name and value or take received text, then parse it, so parameterName, stringValue and the
 * typed fields are filled the same way on both ends. WeltadexGameSocket counts down the resend and
 * confirmation fields every frame.
 */
using UnityEngine;
using UnityScript.Lang;
using System;
using System.Globalization;

[System.Serializable]
public class WeltadexGameSocketObject
{
	public string socketMessage;
	public string parameterName;
	public string stringValue;
	public bool boolValue;
	/// <summary>
	/// intValue, floatValue, boolValue and vector3Value are all derived from stringValue by
	/// parseMainParameter.
	/// </summary>
	public int intValue;
	public float floatValue;
	public Vector3 vector3Value;
	/// <summary>
	/// Stays 0 for messages without a guid part.
	/// </summary>
	public int guid;
	public bool important;
	public bool stored;
	public bool confirmed;
	/// <summary>
	/// Sender side: seconds until the next resend and the remaining resend time.
	/// confirmationTimeOutIn is the receiver's time for remembering the guid.
	/// </summary>
	public float resendIn;
	public float resendTimeoutIn;
	public float confirmationTimeOutIn;

	[System.NonSerialized]
	public static float resendIntervall = 0.1f;
	[System.NonSerialized]
	public static float confirmationTimeOut = 1f;

	/// <summary>
	/// Received text goes through parseImportantMessage, which falls back to parseMessage when the
	/// text has no "guid".
	/// </summary>
	public WeltadexGameSocketObject(System.String _socketMessage){
		resendTimeoutIn = 3f;
		socketMessage = _socketMessage;
		parseImportantMessage();
	}

	public WeltadexGameSocketObject (System.String _parameterName, System.String _stringValue)
	{
		resendTimeoutIn = 3f;
		socketMessage = "weltadexGame:" + _parameterName + "=" + _stringValue;
		parseMessage ();
	}

	public WeltadexGameSocketObject (System.String _socketMessage, System.Boolean _important){
		resendTimeoutIn = 3f;
		if (_important) {
			// Unity's integer Random.Range excludes the upper bound, so the guid is always seven
			// digits.
			int random = UnityEngine.Random.Range (1000000, 9999999);
			socketMessage = _socketMessage + ";guid=" + random;
			parseImportantMessage ();
		}
		else {
			socketMessage = _socketMessage;
			parseImportantMessage ();
		}

	}

	public WeltadexGameSocketObject (System.String _parameterName, System.String _stringValue, System.Boolean _important)
	{
		resendTimeoutIn = 3f;
		if (_important) {
			int random = UnityEngine.Random.Range (1000000, 9999999);
			socketMessage = "weltadexGame:" + _parameterName + "=" + _stringValue + ";guid=" + random;
			parseImportantMessage ();
		}
		else {
			socketMessage = "weltadexGame:" + _parameterName + "=" + _stringValue;
			parseMessage ();
		}
	}

	public virtual void parseImportantMessage() {
		if (socketMessage.Contains ("guid")) {
			// The message "weltadexGame:name=value;guid=1234567" splits into [weltadexGame, name, value,
			// guid, 1234567]. A value containing ':', '=' or ';' would shift these parts.
			String[] parts = socketMessage.Split (new string[]{":", "=", ";"}, StringSplitOptions.None);
			// With fewer than five parts the text is parsed as a plain message.
			if (parts.Length < 5) {
				parseMessage ();
				return;
			}
			parameterName = parts [1];
			stringValue = parts [2];
			String guidElement = parts [3];
			String guidString = parts [4];
			parseMainParameter ();
			// Only a fourth part that is literally "guid" makes the message important and starts
			// its countdowns.
			if (guidElement == "guid") {
				int.TryParse (guidString, out guid);
				important = true;
				resetResend ();
				resetConfirmationTimeout ();
			}
		}
		else {
			parseMessage();
		}
	}

	public virtual void parseMessage ()
	{
		if (socketMessage.Contains ("weltadexGame")) {
			// Example: "weltadexGame:playerJump=True" splits into [weltadexGame, playerJump,
			// True].
			String[] parts = socketMessage.Split (new string[]{":", "="}, StringSplitOptions.None);
			if (parts.Length < 3) {
				WeltadexGame.debugLog ("No weltadexGame message: " + socketMessage);
				return;
			}
			parameterName = parts [1];
			stringValue = parts [2];
			parseMainParameter ();
		}
		else {
			WeltadexGame.debugLog ("No weltadexGame message: " + socketMessage);
		}
	}

	public virtual void parseMainParameter ()
	{
		if (stringValue.ToLower().Contains ("true")) {
			boolValue = true;
		}
		else if (stringValue.ToLower().Contains ("false")) {
			boolValue = false;
		}
		// Every numeric field is filled from the same text, and a failed parse leaves that field
		// at 0. Numbers travel with a dot, whatever the device's locale.
		int.TryParse (stringValue, out intValue);
		float.TryParse (stringValue, NumberStyles.Float, CultureInfo.InvariantCulture, out floatValue);
		if (stringValue.Contains ("(")) {
			// Example: "(1, 2, 3)" splits into ["", "1", " 2", " 3", ""], and Trim removes the
			// spaces. With fewer than four parts the vector is zero.
			String[] parts = stringValue.Split (new string[]{"(", ",", ")"}, StringSplitOptions.None);
			float x = 0;
			float y = 0;
			float z = 0;
			if (parts.Length >= 4) {
				float.TryParse (parts [1].Trim (), NumberStyles.Float, CultureInfo.InvariantCulture, out x);
				float.TryParse (parts [2].Trim (), NumberStyles.Float, CultureInfo.InvariantCulture, out y);
				float.TryParse (parts [3].Trim (), NumberStyles.Float, CultureInfo.InvariantCulture, out z);
			}
			vector3Value = new Vector3 (x, y, z);
		}
	}

	public virtual void resetResend ()
	{
		resendIn = resendIntervall;
	}

	public virtual void resetConfirmationTimeout ()
	{
		confirmationTimeOutIn = confirmationTimeOut;
	}

	public override System.String ToString ()
	{
		return "WeltadexGameSocketObject: weltadexGame: " + parameterName + " = " + stringValue;
	}
}
