/*
 * Plays a MovieTexture on an NGUI UITexture with a matching audio clip. Awake assigns the texture
 * and clip, Start plays both when autoPlay is set, and a click stops both and deactivates the
 * object.
 */
using UnityEngine;

public class WeltadexVideo : MonoBehaviour {

	public MovieTexture movieTexture; 
	public AudioClip movieAudioClip; 
	public UITexture videoBillboard; 
	public AudioSource audioSource; 
	public Transform background;
	
	public bool opaqueOnAwake = true;
	
	public bool autoPlay = true; 
	public bool stopOnInput = true; 
	public string streamingVideoFilename = "video.mov";
	public Color streamingVideoBackgroundColor = Color.black;
	
	internal bool mobileDevice;

	public void Awake () {
		// Forcing the panel fully opaque at start makes the video visible even if the panel's
		// alpha was saved lower.
		if(opaqueOnAwake && ((UIPanel) GetComponent(typeof(UIPanel)))) ((UIPanel) GetComponent(typeof(UIPanel))).alpha = 1;
		
		videoBillboard.mainTexture = movieTexture;
		// With no AudioSource assigned, one on the billboard is used. If neither exists, the clip
		// assignment below fails.
		if(!audioSource && ((AudioSource) videoBillboard.GetComponent(typeof(AudioSource)))) audioSource = ((AudioSource) videoBillboard.GetComponent(typeof(AudioSource)));
		
		audioSource.clip = movieAudioClip;
	}

	public void Start () {

		if(autoPlay)play();
	}
	
	public void Update() {
	}
	
	public virtual void OnClick () {
		if(stopOnInput)stop ();
	}
	
	public virtual void play () {

		movieTexture.Play();
		audioSource.Play();
	}

	public virtual void stop () {
		movieTexture.Stop();
		audioSource.Stop();
		// Deactivating the object also stops further clicks and updates until it is reactivated.
		hide ();
	}

	public virtual void hide () {
		gameObject.SetActive(false);
	}
}
