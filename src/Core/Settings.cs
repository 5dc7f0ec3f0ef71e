/*
 * Lazily reads both flags from PlayerPrefs, once, on the first get or set, then serves them from
 * static fields. Setters raise the changed flag only when a value really differs. TrySave then
 * writes both keys and clears the flag, so frames without a change write nothing.
 */
using UnityEngine;

namespace Core
{
    /// <summary>
    /// The player's settings kept between runs (in PlayerPrefs): music and sound on or off, both on
    /// at first. A change is written by TrySave, which the game calls once a frame.
    /// </summary>
    public static class Settings
    {
        public static bool musicOn
        {
            get
            {
                Load();
                return music;
            }
            set
            {
                // Loading before the assignment matters: otherwise a later first Load would
                // overwrite the value just set with the stored one.
                Load();
                if (music != value)
                {
                    music = value;
                    changed = true;
                }
            }
        }

        public static bool soundOn
        {
            get
            {
                Load();
                return sound;
            }
            set
            {
                Load();
                if (sound != value)
                {
                    sound = value;
                    changed = true;
                }
            }
        }

        public static void TrySave()
        {
            if (!changed)
            {
                return;
            }

            // Both keys are rewritten even when only one flag changed.
            PlayerPrefs.SetString(musicKey, music ? "1" : "0");
            PlayerPrefs.SetString(soundKey, sound ? "1" : "0");
            changed = false;
        }

        const string musicKey = "Settings.musicOn";
        const string soundKey = "Settings.soundOn";

        static bool loaded;
        static bool changed;
        static bool music;
        static bool sound;

        static void Load()
        {
            if (loaded)
            {
                return;
            }

            music = Read(musicKey);
            sound = Read(soundKey);
            loaded = true;
        }

        static bool Read(string key)
        {
            // A missing key reads as on, and so does any stored string other than "0".
            return !PlayerPrefs.HasKey(key) || PlayerPrefs.GetString(key) != "0";
        }
    }
}
