/*
 * Input is accepted only outside co-op, or when the current character is the co-op character. A
 * press raises the widget to its original opacity. A release dims it, clears the drag totals and
 * starts the automatic turn that Update runs until the angle matches. dialToChar turns the dial to
 * a character's stop without flagging a switch.
 */
using UnityEngine;
using System;

/// <summary>
/// A drag dial with two stops. Angle 0 maps to Weltadex and angle 180 maps to Ezzil. On release it
/// snaps to a stop and flags a character switch when that stop differs from the current character.
/// </summary>
[System.Serializable]
public class WeltadexDial : MonoBehaviour
{
    /// <summary>
    /// The drag distance that counts as a quarter turn on each axis. Because y is negative, a
    /// downward drag yields a positive angle, just as a rightward drag does.
    /// </summary>
    public Vector2 quarterTurnDelta = new Vector2(130f, -130f);
    public float selfDialSpeed = 1f;
    private float originAlpha = 1f;
    private bool isPressed;
    public float inactiveAlpha = 0.35f;
    private Vector2 dragFullDelta = Vector2.zero;
    private float fullRotationDial;
    private bool selfDial;
    private float selfDialTo;
    public bool selfDialToStrict;
    internal float dialPosition;
    /// <summary>
    /// Parallel lists: the angle at index i is the stop for the character at index i.
    /// </summary>
    internal UnityScript.Lang.Array dialPositions = new UnityScript.Lang.Array(new object[] {0, 180});
    internal UnityScript.Lang.Array dialPositionObjects = new UnityScript.Lang.Array(new object[] {Chars.Weltadex, Chars.Ezzil});
    internal bool switchChar;
    public virtual void Start() {
        if (this.GetComponent(typeof(UIWidget))) {
            this.originAlpha = this.GetComponent<UIWidget>().color.a;
        }
        Color alpha = this.GetComponent<UIWidget>().color;
        alpha.a = this.inactiveAlpha;
        this.GetComponent<UIWidget>().color = alpha;
    }
    public virtual void Update() {
        if (this.selfDial) {
            if (!WeltadexUtils.equalsApproximately(this.transform.eulerAngles.z, this.selfDialTo, 0.001f)) {
                // selfDialSpeed is scaled by 1000, so the default of 1 turns the dial at up to
                // 1000 degrees per second.
                float newRot = Mathf.MoveTowardsAngle(this.transform.eulerAngles.z, this.selfDialTo, (this.selfDialSpeed * 1000f) * Time.deltaTime);
                Vector3 target = this.transform.eulerAngles;
                target.z = newRot;
                this.transform.eulerAngles = target;
                // Returning here keeps selfDial set until the angle is within 0.001 degrees of the
                // target; only then does the flag clear.
                return;
            }
        }
        this.selfDial = false;
    }
    public virtual void OnPress(bool isDown) {
        if (WeltadexGame.coopMode != CoopModes.None && WeltadexGame.currentChar == WeltadexGame.coopChar || WeltadexGame.coopMode == CoopModes.None) {
            this.isPressed = isDown;
            if (!this.isPressed) {
                Color alpha = this.GetComponent<UIWidget>().color;
                alpha.a = this.inactiveAlpha;
                this.GetComponent<UIWidget>().color = alpha;
                this.dragFullDelta = Vector2.zero;
                this.fullRotationDial = 0f;
                this.dialToNearestStop();
            }
            else {
                Color alpha = this.GetComponent<UIWidget>().color;
                alpha.a = this.originAlpha;
                this.GetComponent<UIWidget>().color = alpha;
            }
        }
    }
    public virtual void OnDrag(Vector2 partialDelta) {
        if (WeltadexGame.coopMode != CoopModes.None && WeltadexGame.currentChar == WeltadexGame.coopChar || WeltadexGame.coopMode == CoopModes.None) {
            this.dragFullDelta = this.dragFullDelta + partialDelta;
            // Each axis maps 0 to four quarter-turn deltas onto 0 to 360 degrees, so a default
            // 130-pixel move to the right corresponds to 90 degrees.
            float deltaX = WeltadexUtils.map(partialDelta.x, 0, this.quarterTurnDelta.x * 4, 0, 360);
            float deltaY = WeltadexUtils.map(partialDelta.y, 0, this.quarterTurnDelta.y * 4, 0, 360);
            float delta = deltaX;
            // Whichever axis gives the larger angle drives the turn.
            if (!(deltaY <= deltaX)) {
                delta = deltaY;
            }
            // Turning stops once the accumulated turn would pass 180 degrees. z turns by the
            // negative delta, which is clockwise on screen.
            if (!(this.fullRotationDial + delta > 180)) {
                this.transform.Rotate(new Vector3(0f, 0f, -delta));
                this.fullRotationDial = this.fullRotationDial + delta;
            }
        }
    }
    public virtual void dialToNearestStop() {
        this.selfDial = true;
        // DeltaAngle gives signed shortest differences in -180 to 180; at 100 degrees, for
        // example, dif0 is -100 and dif180 is 80.
        float dif0 = Mathf.DeltaAngle(this.transform.eulerAngles.z, 0);
        float dif180 = Mathf.DeltaAngle(this.transform.eulerAngles.z, 180);
        this.selfDialTo = 0;
        // Strict mode picks 180 when it is nearer, so at 100 degrees it chooses 180. The
        // non-strict test compares signed values, and since 80 < -100 is false it returns to 0.
        if (this.selfDialToStrict) {
            if (!(Mathf.Abs(dif180) >= Mathf.Abs(dif0))) {
                this.selfDialTo = 180;
            }
        }
        else {
            if (!(dif180 >= dif0)) {
                this.selfDialTo = 180;
            }
        }
        // A switch is flagged only when the chosen stop belongs to a character other than the
        // current one. The flag stays set until ResetDial("Switch") is called.
        if (this.selfDialTo == Convert.ToSingle(this.dialPositions[0]) && !((Chars)this.dialPositionObjects[0]).Equals(WeltadexGame.currentChar) || (this.selfDialTo == Convert.ToSingle(this.dialPositions[1]) && !((Chars)this.dialPositionObjects[1]).Equals(WeltadexGame.currentChar))) {
            this.switchChar = true;
        }
    }
    /// <summary>
    /// Only the name "Switch" is recognised; any other name returns false.
    /// </summary>
    public virtual bool GetDial(string dialName) {
        bool state = false;
        switch (dialName) {
            case "Switch":
                state = this.switchChar;
                break;
        }
        return state;
    }
    public virtual void ResetDial(string dialName) {
        switch (dialName) {
            case "Switch":
                this.switchChar = false;
                break;
        }
    }
    /// <summary>
    /// Starts the same automatic turn that follows a release, but leaves switchChar untouched.
    /// </summary>
    public virtual void dialTo(float pos) {
        this.selfDial = true;
        this.selfDialTo = pos;
    }
    public virtual void dialToChar(Chars toChar) {
        // Characters other than Weltadex and Ezzil leave the dial where it is.
        if (toChar == Chars.Weltadex) {
            this.dialTo(Convert.ToSingle(this.dialPositions[0]));
        }
        else if (toChar == Chars.Ezzil) {
            this.dialTo(Convert.ToSingle(this.dialPositions[1]));
        }
    }
}
