/*
 * Animates a busy indicator while activity is true, by spinning its transform, by filling a
 * UISprite, or by both. If masking is wanted but no UISprite is present, Start falls back to
 * turning. Start then shows or hides the object to match activity. show and hide keep the flag and
 * the object's active state in step.
 */
using UnityEngine;

[System.Serializable]
public class WeltadexActivityIndicator : MonoBehaviour
{
    public bool activity = true;
    public float speed = 100;
    public WeltadexActivityIndicatorStyle style;
    public bool autoInvertMasking = true;
    private UISprite sprite;
    public virtual void Start() {
        if (this.style == WeltadexActivityIndicatorStyle.Masking || this.style == WeltadexActivityIndicatorStyle.Both) {
            this.sprite = (UISprite)this.GetComponent(typeof(UISprite));
            if (!(this.sprite)) {
                this.style = WeltadexActivityIndicatorStyle.Turning;
                WeltadexGameMenu.warningLog("WeltadexActivityIndicator: No UISprite has been found, setting style to Turning.");
            }
        }
        if (this.activity) {
            this.show();
        }
        else {
            this.hide();
        }
    }
    public virtual void Update() {
        if (this.activity) {
            switch (this.style) {
                case WeltadexActivityIndicatorStyle.Turning:
                    this.turn();
                    break;
                case WeltadexActivityIndicatorStyle.Masking:
                    this.mask();
                    break;
                case WeltadexActivityIndicatorStyle.Both:
                    this.turn();
                    this.mask();
                    break;
            }
        }
    }
    public virtual void turn() {
        // Speed is in degrees per second around the z axis, scaled by the game menu's delta time.
        this.transform.Rotate(0f, 0f, WeltadexGameMenu.deltaTime * this.speed);
    }
    public virtual void mask() {
        // Speed is divided by 100, so the default of 100 fills the sprite once per second.
        this.sprite.fillAmount += (WeltadexGameMenu.deltaTime * this.speed) / 100f;
        // When the sprite is full it wraps back to empty, and with autoInvertMasking each wrap
        // flips the fill direction.
        if (this.sprite.fillAmount == 1) {
            this.sprite.fillAmount = 0f;
            if (this.autoInvertMasking) {
                this.sprite.invert = !this.sprite.invert;
            }
        }
    }
    public virtual void show() {
        this.activity = true;
        this.gameObject.SetActive(true);
    }
    public virtual void hide() {
        this.activity = false;
        this.gameObject.SetActive(false);
    }
}
