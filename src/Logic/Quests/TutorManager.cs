/*
 * Checking for a tutorial to start begins only after both the presenter is assigned and the
 * game-started event has fired, whichever happens last. It runs as a coroutine on the game core
 * that calls TryStartNext every checkInterval seconds until OnDestroy stops it. Each tutorial's
 * onFinished leads back here, where the save and HUD blocks placed at its start are lifted and the
 * tutorial is recorded as done under its type name. That list is the only saved state, and it
 * resets to empty when loading fails, is skipped or yields null.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Logic.Core;
using Logic.Serialization;
using Presentation.Facades;
using UnityEngine;

namespace Logic.Quests
{
    /// <summary>
    /// Runs the tutorials, one at a time: once the game has started it looks every second for a
    /// tutorial that is needed and not yet done (or repeatable) and starts it. While it runs,
    /// saving or the HUD are held back if the tutorial asks for it. Saves which tutorials are
    /// done.
    /// </summary>
    public class TutorManager : BaseLogicNested, IPersistent
    {
        public class PersistentData
        {
            /// <summary>
            /// Entries are class names from GetType().Name, so renaming a tutorial class makes it
            /// count as not done.
            /// </summary>
            public List<string> completed = new List<string>();
        }

        static readonly float checkInterval = 1f;

        PresentationTutorial _presenter;
        readonly List<TutorSequenceBase> sequences = new List<TutorSequenceBase>();
        PersistentData persistentData = new PersistentData();
        /// <summary>
        /// Set just before a tutorial starts and cleared only when that same tutorial reports its
        /// end.
        /// </summary>
        TutorSequenceBase running;
        /// <summary>
        /// When this is not null, the coroutine has already been started, which stops a second one
        /// from starting.
        /// </summary>
        IEnumerator checkJob;
        bool gameStarted;

        public TutorManager(IGameCore gameCore) : base(gameCore)
        {
            gameCore.onGameStarted += OnGameStarted;
        }

        /// <summary>
        /// Set by the presentation; the tutorials are made with it.
        /// </summary>
        public PresentationTutorial presenter
        {
            get { return _presenter; }
            set
            {
                // Assigning the presenter again rebuilds the tutorial objects. Assigning null
                // empties the list, so TryStartNext finds nothing to start.
                _presenter = value;
                RegisterSequences();
                StartChecking();
            }
        }

        public bool isRunning
        {
            // Both checks are needed because a sequence clears its own IsRunning just before it
            // raises onFinished.
            get { return running != null && running.IsRunning; }
        }

        public bool IsTutorialRunning<T>() where T : TutorSequenceBase
        {
            return isRunning && running is T;
        }

        public void OnDestroy()
        {
            gameCore.onGameStarted -= OnGameStarted;

            if (checkJob != null)
            {
                gameCore.StopCoroutine(checkJob);
                checkJob = null;
            }

            // Stop does not raise onFinished, so the handler is called directly with done false.
            // This lifts the blocks without marking the tutorial done.
            if (running != null)
            {
                running.Stop();
                OnSequenceFinished(running, false);
            }
        }

        void RegisterSequences()
        {
            // The old objects are unsubscribed first so they can no longer call back into this
            // manager.
            foreach (TutorSequenceBase sequence in sequences)
                sequence.onFinished -= OnSequenceFinished;
            sequences.Clear();

            if (_presenter == null)
                return;

            // The order matters: TryStartNext starts the first eligible tutorial in this list.
            sequences.Add(new TutorBuyEquipQuest(gameCore, _presenter));
            sequences.Add(new TutorBuyDecorQuest(gameCore, _presenter));
            sequences.Add(new TutorSequenceLaneQuests(gameCore, _presenter));

            foreach (TutorSequenceBase sequence in sequences)
                sequence.onFinished += OnSequenceFinished;
        }

        void OnGameStarted(bool isNewPlayer)
        {
            gameStarted = true;
            StartChecking();
        }

        void StartChecking()
        {
            // This is called from both the presenter setter and OnGameStarted, so only the later
            // of the two passes every guard.
            if (checkJob != null || !gameStarted || _presenter == null || DebugHacks.disableTutorialInit)
                return;

            checkJob = CheckJob();
            gameCore.StartCoroutine(checkJob);
        }

        IEnumerator CheckJob()
        {
            while (true)
            {
                // The first check runs at once, and each later check comes one interval after the
                // previous one.
                TryStartNext();
                yield return new WaitForSeconds(checkInterval);
            }
        }

        /// <summary>
        /// Starts the first registered tutorial that is needed and not done (or repeatable), when
        /// none runs.
        /// </summary>
        public void TryStartNext()
        {
            if (isRunning || _presenter == null)
                return;

            foreach (TutorSequenceBase sequence in sequences)
            {
                // A tutorial that is done and not repeatable is skipped. A repeatable one is
                // checked again, but it still has to report IsNeeded.
                if (!sequence.IsRepeat && IsCompleted(sequence))
                    continue;
                if (!sequence.IsNeeded)
                    continue;

                StartSequence(sequence);
                return;
            }
        }

        void StartSequence(TutorSequenceBase sequence)
        {
            Debug.LogFormat("Tutorial '{0}' starts.", sequence.GetType().Name);
            // running is set before Start because Start runs the first step at once. A tutorial
            // whose steps all end immediately reaches OnSequenceFinished inside Start, and the
            // handler ignores any sequence other than running.
            running = sequence;

            if (sequence.NeedBlockGameSave)
                gameCore.ChangeSaveGameBehaviour(SaveGameBehaviour.Disabled);
            if (sequence.NeedBlockHUD)
                _presenter.BlockHUD(true);

            sequence.Start();
        }

        void OnSequenceFinished(TutorSequenceBase sequence)
        {
            OnSequenceFinished(sequence, true);
        }

        void OnSequenceFinished(TutorSequenceBase sequence, bool done)
        {
            if (sequence != running)
                return;

            running = null;
            Debug.LogFormat("Tutorial '{0}' {1}.", sequence.GetType().Name, done ? "finished" : "stopped");

            // The presenter may have been set to null while the tutorial ran.
            if (sequence.NeedBlockHUD && _presenter != null)
                _presenter.BlockHUD(false);
            if (sequence.NeedBlockGameSave)
                gameCore.ChangeSaveGameBehaviour(SaveGameBehaviour.Enabled);

            // Only a natural end counts as completion. A stop from OnDestroy lifts the blocks but
            // records nothing.
            if (done)
            {
                string name = sequence.GetType().Name;
                if (!persistentData.completed.Contains(name))
                    persistentData.completed.Add(name);
                // The save happens on this frame so the completion is stored.
                gameCore.ScheduleSave(ScheduledSaveType.SaveOnThisFrame);
            }
        }

        bool IsCompleted(TutorSequenceBase sequence)
        {
            return persistentData.completed.Contains(sequence.GetType().Name);
        }

        #region IPersistent
        string IPersistent.propertyName
        {
            get { return "Tutorials"; }
        }

        Type IPersistent.propertyType
        {
            get { return typeof(PersistentData); }
        }

        void IPersistent.InitDefaultData()
        {
            persistentData = new PersistentData();
        }

        bool IPersistent.Deserialize(object obj)
        {
            // A null object means nothing was saved and counts as success, while an object of
            // another type is rejected. A saved list that is null is replaced with an empty one.
            if (obj == null)
            {
                persistentData = new PersistentData();
                return true;
            }

            PersistentData saved = obj as PersistentData;
            if (saved == null)
                return false;

            persistentData = saved;
            if (persistentData.completed == null)
                persistentData.completed = new List<string>();
            return true;
        }

        object IPersistent.Serialize()
        {
            return persistentData;
        }

        void IPersistent.OnPreLoad()
        {
        }

        void IPersistent.OnLoaded(bool success)
        {
            if (!success)
                persistentData = new PersistentData();
        }

        void IPersistent.OnPostLoad(TimeSpan timePassedSinceSave)
        {
        }

        void IPersistent.OnLoadSkipped()
        {
            persistentData = new PersistentData();
        }
        #endregion
    }
}
