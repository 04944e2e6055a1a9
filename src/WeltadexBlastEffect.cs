/*
 * Animates a blast that grows from zero scale, spins about y and fades out, starting after an
 * optional delay. Scale and roll rates begin at initialMultiplier times their base values and ease
 * toward the base each frame. Once maxScale is reached, the object is scheduled for destruction;
 * in debug mode it instead resets and replays once.
 */
using UnityEngine;

[System.Serializable]
public class WeltadexBlastEffect : MonoBehaviour
{
    public bool auto = true;
    public float delay;
    public float startOpacity = 0.8f;
    public float maxScale = 10f;
    public float scaleRate = 4.5f;
    public float rollRate = 90f;
    public bool rollDirPositive = true;
    public float initialMultiplier = 5.8f;
    public float lerpFactor = 0.09f;
    public float fadeRate = 0.6f;
    public float timeBeforeDestroy = 0.5f;
    public bool debug;
    private float currentScaleRate;
    private float currentRollRate;
    public virtual void Awake() {
        if (WeltadexGame.coopMode == CoopModes.Slave) {
            // In Slave co-op mode the attached audio is stopped, so the blast is silent.
            this.audio.Stop();
        }
    }
    public virtual void Start() {
        WeltadexGame.addToTemp(this.gameObject);
        this.init();
    }
    public virtual void Update() {
        if (this.debug || this.auto) {
            if (this.delay <= 0) {
                this.scaleRollFade();
            }
            else {
                this.delay -= Time.deltaTime;
            }
        }
    }
    public virtual void init() {
        this.transform.localScale = Vector3.zero;
        Color alpha = this.GetComponent<Renderer>().material.color;
        alpha.a = this.startOpacity;
        this.GetComponent<Renderer>().material.color = alpha;
        // With the defaults, scaling starts at 4.5 × 5.8 = 26.1 units per second and rolling at 90
        // × 5.8 = 522 degrees per second.
        this.currentScaleRate = this.scaleRate * this.initialMultiplier;
        this.currentRollRate = this.rollRate * this.initialMultiplier;
    }
    public virtual void scaleRollFade() {
        if (!(this.transform.localScale.x >= this.maxScale)) {
            // A Lerp factor of 0.09 closes 9% of the gap each frame, so 26.1 settles toward 4.5 by
            // frame count rather than by time.
            this.currentScaleRate = Mathf.Lerp(this.currentScaleRate, this.scaleRate, this.lerpFactor);
            this.transform.localScale = this.transform.localScale + (new Vector3(1f, 1f, 1f) * Time.deltaTime * this.currentScaleRate);
        }
        else if (this.debug) {
            this.debug = false;
            this.init();
        }
        else {
            Destroy(this.gameObject, this.timeBeforeDestroy);
        }
        int dir = 1;
        if (this.rollDirPositive == false) {
            dir = -1;
            this.audio.priority = 127;
        }
        this.currentRollRate = Mathf.Lerp(this.currentRollRate, this.rollRate, this.lerpFactor);
        this.transform.Rotate(new Vector3(0f, (Time.deltaTime * this.currentRollRate) * dir, 0f));
        Color alpha = this.GetComponent<Renderer>().material.color;
        // Opacity falls by fadeRate per second, so starting at 0.8 and falling 0.6 per second it
        // reaches zero after about 1.33 seconds.
        alpha.a = this.GetComponent<Renderer>().material.color.a - (Time.deltaTime * this.fadeRate);
        this.GetComponent<Renderer>().material.color = alpha;
    }
    public virtual void Main() {
    }
}
