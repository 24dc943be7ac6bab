/*
 * Plays three clips through AudioSources that are created on first use, and plays them only while
 * the music flag saved in PlayerPrefs is on. Awake stores the instance in the static Ctrl, takes
 * the flag from the Android activity and starts background play. Other scripts call through Ctrl,
 * and after the flag changes, Check stops all sound or resumes the background.
 */
using UnityEngine;

public class AudioCtrl : MonoBehaviour
{
    public AudioClip bg;
    public AudioClip tap;
    public AudioClip des;
    public AudioSource audioBG;
    public AudioSource audioTap;
    public AudioSource audioDes;
    public static AudioCtrl audioTool;
    public static AudioCtrl Ctrl;
    /// <summary>
    /// Stored as an int under "Music". 1 reads as true and anything else as false; a missing key
    /// defaults to 1, so sound starts on.
    /// </summary>
    public static bool isMusic
    {
        get
        {
            return PlayerPrefs.GetInt("Music", 1) == 1;
        }
        set
        {
            PlayerPrefs.SetInt("Music", value ? 1 : 0);
        }
    }


    void Awake()
    {
        Ctrl = this;
        using (AndroidJavaClass ajc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        {
            
            using (AndroidJavaObject up = ajc.GetStatic<AndroidJavaObject>("currentActivity"))
            {
                // Replaces the saved flag with the activity's answer on every Awake, so an earlier
                // in-game toggle does not survive this point.
                isMusic = up.Call<bool>("MusicIsOpen");
            }
        }


        Playbg();
    }

	// Use this for initialization
	void Start () {
	}


    public void PlayTap()
    {
        // A source is only created when none was assigned; it gets its clip even while muted, so
        // later calls only decide whether to play.
        if (audioTap == null)
        {
            audioTap = gameObject.AddComponent<AudioSource>();
            audioTap.clip = tap;
            audioTap.loop = false;
        }
        if (isMusic)
            audioTap.Play();
    }
    public void Playbg()
    {
        if (audioBG == null)
        {
            audioBG = gameObject.AddComponent<AudioSource>();
            audioBG.volume = 0.5f;
            audioBG.clip = bg;
            // Looping, so one Play keeps the background running until Check stops it.
            audioBG.loop = true;
        }
        if (isMusic)
            audioBG.Play();
    }

    public void playDes()
    {
        if (audioDes == null)
        {
            audioDes = gameObject.AddComponent<AudioSource>();
            audioDes.clip = des;
            audioDes.loop = false;
        }
        if (isMusic)
            audioDes.Play();
    }

    public void Check()
    {
        if (!isMusic)
        {
            audioBG.Stop();
            if (audioTap != null) audioTap.Stop();
            if (audioDes != null) audioDes.Stop();
        }
        else
        {
            Playbg();
        }
    }
}
