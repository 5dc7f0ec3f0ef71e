// Stand-in for UnityEngine.AnimatorOverrideController (Unity engine), for building and running off-engine.
using System;

namespace UnityEngine
{
    // A controller that runs another controller with some clips replaced, by the replaced clip's name.
    public sealed class AnimatorOverrideController : RuntimeAnimatorController
    {
        // Replaced on every write, never changed in place, so a copy made by Instantiate keeps its own overrides.
        string[] names = new string[0];
        AnimationClip[] clips = new AnimationClip[0];

        // The clip that replaces the named one; null when it is not overridden.
        public AnimationClip this[string name]
        {
            get
            {
                int index = Array.IndexOf(names, name);
                return index >= 0 ? clips[index] : null;
            }
            set
            {
                int index = Array.IndexOf(names, name);
                var newNames = (string[])names.Clone();
                var newClips = (AnimationClip[])clips.Clone();
                if (index < 0)
                {
                    index = newNames.Length;
                    Array.Resize(ref newNames, index + 1);
                    Array.Resize(ref newClips, index + 1);
                    newNames[index] = name;
                }
                newClips[index] = value;
                names = newNames;
                clips = newClips;
            }
        }
    }
}
