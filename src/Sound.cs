using Core;
using UnityEngine;

/// <summary>
/// The game's sound player. Music and sound effects are switched on and off separately, and the
/// choice is kept in Core.Settings. Off-engine there is no audio output: each effect that would be
/// heard, and each switch of the music, is written to the log.
/// </summary>
public class Sound
{
    static Sound soundInstance;

    public static Sound instance
    {
        get
        {
            if (soundInstance == null)
            {
                soundInstance = new Sound();
            }
            return soundInstance;
        }
    }

    public bool musicOn
    {
        get { return Settings.musicOn; }
        set
        {
            if (Settings.musicOn != value)
            {
                Settings.musicOn = value;
                Debug.Log(value ? "Sound: music on" : "Sound: music off");
            }
        }
    }

    public bool soundOn
    {
        get { return Settings.soundOn; }
        set { Settings.soundOn = value; }
    }

    public void NewVisitor()
    {
        Play("NewVisitor");
    }

    public void VisitorSelect()
    {
        Play("VisitorSelect");
    }

    public void Claim()
    {
        Play("Claim");
    }

    public void WindowOpen()
    {
        Play("WindowOpen");
    }

    void Play(string effect)
    {
        if (soundOn)
        {
            Debug.Log("Sound: " + effect);
        }
    }
}
