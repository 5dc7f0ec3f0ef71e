using System;
using UnityEngine;
using UnityEngine.Events;

namespace View.AnimatorHelpers
{
    /// <summary>
    /// Tells when the clip playing on the object's Animator has played through: each time,
    /// animationCompleteEvent is raised with the number of plays so far (1 after the first). Off
    /// the engine no clip plays, so a clip takes clipLength seconds (scaled by the animator's
    /// speed), and a new clip starts whenever the animator's category or selector parameter
    /// changes. With no parameter names set, plays are counted from when the router starts.
    /// </summary>
    [DisallowMultipleComponent]
    [AddComponentMenu("Kingdom/View/Animator Helpers/Animation Complete Router")]
    public class AnimationCompleteRouter : MonoBehaviour
    {
        [Serializable]
        public class AnimationCompleteEvent : UnityEvent<int>
        {
        }

        [Tooltip("Seconds one play of a clip takes.")]
        public float clipLength = 1f;
        [Tooltip("The animator's integer parameters that pick the clip (as in the character setup).")]
        public string categoryParameter = string.Empty;
        public string selectorParameter = string.Empty;

        public AnimationCompleteEvent animationCompleteEvent = new AnimationCompleteEvent();

        Animator animator;
        bool sampled;
        int lastCategory;
        int lastSelector;
        float elapsed;

        /// <summary>
        /// Plays of the current clip so far.
        /// </summary>
        public int currentLoop { get; private set; }

        void Awake()
        {
            animator = GetComponent<Animator>();
        }

        void Update()
        {
            int category = ReadParameter(categoryParameter);
            int selector = ReadParameter(selectorParameter);
            if (!sampled || category != lastCategory || selector != lastSelector)
            {
                sampled = true;
                lastCategory = category;
                lastSelector = selector;
                elapsed = 0f;
                currentLoop = 0;
                return;
            }
            float speed = animator != null ? animator.speed : 1f;
            elapsed += Time.deltaTime * speed;
            float length = clipLength > 0f ? clipLength : Time.deltaTime;
            while (length > 0f && elapsed >= length)
            {
                elapsed -= length;
                currentLoop++;
                animationCompleteEvent.Invoke(currentLoop);
            }
        }

        int ReadParameter(string parameterName)
        {
            if (animator == null || string.IsNullOrEmpty(parameterName))
            {
                return 0;
            }
            return animator.GetInteger(parameterName);
        }
    }
}
