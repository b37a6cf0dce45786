/*
 * Holds the game's audio sources behind a singleton, playing or stopping background music and
 * muting sources in two groups. MuteControl treats the BGM source apart from the eleven effect
 * sources, so music and effects can be silenced independently. Unlike the game manager, this
 * object is not kept across scene loads.
 */
using UnityEngine;

public class M_SoundManager : MonoBehaviour
{
    private static M_SoundManager instance;

    public AudioSource BGM;
    public AudioSource click;
    public AudioSource click2;
    public AudioSource bugHit;
    public AudioSource bugKill;
    public AudioSource flowerHeal;
    public AudioSource flowerUpgrade;
    public AudioSource flowerCreate;
    public AudioSource flowerThrow;
    public AudioSource flowerDie;
    public AudioSource breakSound;
    public AudioSource gameOver;

    public static M_SoundManager Instance
    {
        get { return instance; }
        set { }
    }

    private void Awake()
    {
        // The first instance becomes the singleton; a later one removes only its component and
        // leaves its GameObject and audio sources in place.
        if (instance == null)
        {
            instance = this;
        }
        else
        {
            DestroyImmediate(this);
        }
    }

    /// <summary>
    /// AudioSource.Play restarts the clip from its beginning if it is already playing, and Stop
    /// rewinds it.
    /// </summary>
    public void BGMPlayControl(bool isPlay)
    {
        if(isPlay)
        {
            BGM.Play();
        }
        else
        {
            BGM.Stop();
        }
    }

    /// <summary>
    /// isBgm picks the group and isMute the flag; for example, MuteControl(false, true) mutes all
    /// eleven effect sources and leaves BGM unchanged. Muted sources keep playing silently, so
    /// unmuting resumes them mid-clip.
    /// </summary>
    public void MuteControl(bool isBgm, bool isMute)
    {
        if(isMute)
        {
            if (isBgm)
            {
                BGM.mute = true;
            }
            else
            {
                click.mute = true;
                click2.mute = true;
                bugHit.mute = true;
                bugKill.mute = true;
                flowerHeal.mute = true;
                flowerUpgrade.mute = true;
                flowerCreate.mute = true;
                flowerThrow.mute = true;
                flowerDie.mute = true;
                breakSound.mute = true;
                gameOver.mute = true;
            }
        }
        else
        {
            if (isBgm)
            {
                BGM.mute = false;
            }
            else
            {
                click.mute = false;
                click2.mute = false;
                bugHit.mute = false;
                bugKill.mute = false;
                flowerHeal.mute = false;
                flowerUpgrade.mute = false;
                flowerCreate.mute = false;
                flowerThrow.mute = false;
                flowerDie.mute = false;
                breakSound.mute = false;
                gameOver.mute = false;
            }
        }
    }
}
