/*
 * Assistant character actor that gives the portrait a random idle pose and passes selection
 * changes to the assistant's work task. When a portrait object is requested and a portrait
 * instance with an Animator exists, a coroutine is started. At the end of that frame, the
 * coroutine plays one of the listed idle states. SetSelection writes the selected flag onto the
 * assistant's TaskAssistantWork, if one is found, before the base selection runs.
 */
namespace View.Actors
{
    using System.Collections;
    using Logic.Characters;
    using Logic.Characters.Tasks;
    using UnityEngine;

    [DisallowMultipleComponent]
    [AddComponentMenu("Kingdom/View/Actors/Character Assistant Actor")]
    public class CharacterAssistantActor : CharacterActor
    {
        /// <summary>
        /// Random.Range with int bounds excludes the maximum, so one of these five names is picked,
        /// index 0 through 4.
        /// </summary>
        private readonly string[] portraitIdleStates = new string[]
        {
            "Idle",
            "Idle Passive 00",
            "Idle Passive 01",
            "Idle Passive 02",
            "Idle Passive 03"
        };

        public override GameObject GetPortraitObject(out Bounds headBounds)
        {
            if (this.portraitInstance)
            {
                Animator portraitAnimator =
                    this.portraitInstance.GetComponent<Animator>();

                if (portraitAnimator)
                    this.StartCoroutine(this.RandomizeIdleStateJob(portraitAnimator));
            }

            return base.GetPortraitObject(out headBounds);
        }

        private IEnumerator RandomizeIdleStateJob(Animator portraitAnimator)
        {
            // Delays Play until the end of the current frame, after base.GetPortraitObject has
            // returned.
            yield return new WaitForEndOfFrame();

            portraitAnimator
                .Play(
                    this.portraitIdleStates[Random.Range(0, this.portraitIdleStates.Length)]);
        }

        public override void SetSelection(bool selected)
        {
            PersonAssistant assistant = this.personInfo as PersonAssistant;

            TaskAssistantWork task =
                assistant.FindTask<TaskAssistantWork>(true);
            // An assistant with no TaskAssistantWork skips the flag and still gets the base
            // selection.
            if (task != null)
            {
                task.personIsSelected = selected;
            }

            base.SetSelection(selected);
        }
    }
}
