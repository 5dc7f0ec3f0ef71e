using System;
using System.Collections.Generic;
using Logic.Core;
using Presentation.Facades;
using UnityEngine;
using UnityEngine.Events;
using View.CameraHelpers;

namespace Logic.Quests
{
    /// <summary>
    /// A tutorial: steps built with AddStep() in the subclass's Start, then run one after the
    /// other. A step may move the camera, show a message, an arrow and a framed rect, run actions,
    /// and lasts until one of its events fires (or, without events, until its modal message is
    /// closed, or at once). TutorManager decides when a tutorial starts.
    /// </summary>
    public abstract class TutorSequenceBase
    {
        protected readonly IGameCore gameCore;
        protected readonly PresentationTutorial presenter;

        readonly List<Step> steps = new List<Step>();
        int stepIdx = -1;

        /// <summary>
        /// Raised when the last step has finished.
        /// </summary>
        public event Action<TutorSequenceBase> onFinished;

        protected TutorSequenceBase(IGameCore gameCore, PresentationTutorial presenter)
        {
            this.gameCore = gameCore;
            this.presenter = presenter;
        }

        public abstract bool IsNeeded { get; }
        public abstract bool NeedBlockGameSave { get; }
        public abstract bool NeedBlockHUD { get; }
        public abstract bool IsRepeat { get; }

        public bool IsRunning { get; private set; }

        /// <summary>
        /// Subclasses add their steps and then call this, which runs the first one.
        /// </summary>
        public virtual void Start()
        {
            IsRunning = true;
            stepIdx = -1;
            NextStep();
        }

        /// <summary>
        /// Ends the tutorial where it is, without the current step's finish actions.
        /// </summary>
        public void Stop()
        {
            if (!IsRunning)
                return;

            if (stepIdx >= 0 && stepIdx < steps.Count)
                steps[stepIdx].Abort();

            steps.Clear();
            IsRunning = false;
        }

        protected Step AddStep()
        {
            Step step = new Step(this);
            steps.Add(step);
            return step;
        }

        void NextStep()
        {
            if (!IsRunning)
                return;

            stepIdx++;
            if (stepIdx >= steps.Count)
            {
                steps.Clear();
                IsRunning = false;
                if (onFinished != null)
                    onFinished(this);
                return;
            }

            steps[stepIdx].Run(NextStep);
        }

        /// <summary>
        /// One step, configured by chaining its methods.
        /// </summary>
        public class Step
        {
            readonly TutorSequenceBase owner;

            string debugName = string.Empty;
            Func<Transform> cameraTarget;
            bool waitForCamera;
            string messageTitle;
            string messageText;
            bool modalMessage;
            bool hintMessage;
            bool hintAtLeftSide;
            Func<Transform> arrowTarget;
            Vector3 arrowOffset;
            Func<RectTransform> rectTarget;
            bool rectShadow;
            bool lockCamera;
            readonly List<Action> actions = new List<Action>();
            readonly List<Action> finishActions = new List<Action>();
            readonly List<UnityEvent> untilEvents = new List<UnityEvent>();
            readonly List<Func<bool>> breakConditions = new List<Func<bool>>();

            bool running;
            bool finished;
            UnityEvent messageClosedEvent;
            Action onDone;
            CameraController lockedCamera;
            bool lockedCameraWasEnabled;
            readonly UnityAction finishCall;

            public Step(TutorSequenceBase owner)
            {
                this.owner = owner;
                finishCall = Finish;
            }

            public Step DebugName(string name)
            {
                debugName = name;
                return this;
            }

            /// <summary>
            /// Moves the camera over the target at the step's start; with waitForFinish the rest of
            /// the step waits until the camera is there. A null target leaves the camera.
            /// </summary>
            public Step MoveCamera(Func<Transform> target, bool waitForFinish)
            {
                cameraTarget = target;
                waitForCamera = waitForFinish;
                return this;
            }

            /// <summary>
            /// A modal message; a step without events ends when it is closed.
            /// </summary>
            public Step ShowTutorialMessage(string title, string message)
            {
                messageTitle = title;
                messageText = message;
                modalMessage = true;
                hintMessage = false;
                return this;
            }

            /// <summary>
            /// A hint beside the game that stays for the step.
            /// </summary>
            public Step ShowTutorialMessage(string message, bool anchoredAtLeftSide)
            {
                messageText = message;
                hintAtLeftSide = anchoredAtLeftSide;
                hintMessage = true;
                modalMessage = false;
                return this;
            }

            public Step ShowOverheadArrowAt(Func<Transform> target, Vector3 offset)
            {
                arrowTarget = target;
                arrowOffset = offset;
                return this;
            }

            public Step ShowRect(Func<RectTransform> target, bool isShadowVisible)
            {
                rectTarget = target;
                rectShadow = isShadowVisible;
                return this;
            }

            /// <summary>
            /// The camera stays where it is while the step lasts.
            /// </summary>
            public Step LockCameraForStep()
            {
                lockCamera = true;
                return this;
            }

            /// <summary>
            /// Runs when the step has shown its messages, in the order given.
            /// </summary>
            public Step Do(Action action)
            {
                actions.Add(action);
                return this;
            }

            /// <summary>
            /// The step lasts until this event fires (any of them, if given several).
            /// </summary>
            public Step Until(UnityEvent finishEvent)
            {
                untilEvents.Add(finishEvent);
                return this;
            }

            public Step DoAtFinish(Action action)
            {
                finishActions.Add(action);
                return this;
            }

            /// <summary>
            /// The step is skipped, actions and all, when this holds at its start.
            /// </summary>
            public Step BreakAtStartIf(Func<bool> condition)
            {
                breakConditions.Add(condition);
                return this;
            }

            internal void Run(Action onStepDone)
            {
                onDone = onStepDone;
                finished = false;
                running = true;

                foreach (Func<bool> condition in breakConditions)
                {
                    if (condition())
                    {
                        Debug.LogFormat("Tutorial step '{0}' skipped.", debugName);
                        Done();
                        return;
                    }
                }

                Debug.LogFormat("Tutorial step '{0}' started.", debugName);

                if (lockCamera)
                    LockCamera();

                if (cameraTarget != null)
                {
                    Transform target = cameraTarget();
                    if (waitForCamera)
                    {
                        owner.presenter.MoveCamera(target, Show);
                        return;
                    }
                    owner.presenter.MoveCamera(target, null);
                }

                Show();
            }

            void Show()
            {
                if (!running || finished)
                    return;

                PresentationTutorial presenter = owner.presenter;

                if (modalMessage)
                    presenter.ShowTutorialMessage(messageTitle, messageText);
                else if (hintMessage)
                    presenter.ShowTutorialMessage(messageText, hintAtLeftSide);

                if (arrowTarget != null)
                    presenter.ShowOverheadArrowAt(arrowTarget(), arrowOffset);

                if (rectTarget != null)
                    presenter.ShowRect(rectTarget(), rectShadow);

                // The end is armed before the actions run, so an event an action raises at once
                // still ends the step.
                if (untilEvents.Count > 0)
                {
                    foreach (UnityEvent finishEvent in untilEvents)
                        finishEvent.AddListener(finishCall);
                }
                else if (modalMessage)
                {
                    messageClosedEvent = presenter.onTutorialMessageClosed;
                    messageClosedEvent.AddListener(finishCall);
                }

                foreach (Action action in actions)
                {
                    if (finished)
                        break;
                    action();
                }

                if (untilEvents.Count == 0 && !modalMessage)
                    Finish();
            }

            void Finish()
            {
                if (!running || finished)
                    return;

                Clear();

                foreach (Action action in finishActions)
                    action();

                Done();
            }

            internal void Abort()
            {
                if (!running || finished)
                    return;

                Clear();
                running = false;
                onDone = null;
            }

            void Clear()
            {
                finished = true;

                foreach (UnityEvent finishEvent in untilEvents)
                    finishEvent.RemoveListener(finishCall);
                if (messageClosedEvent != null)
                {
                    messageClosedEvent.RemoveListener(finishCall);
                    messageClosedEvent = null;
                }

                owner.presenter.HideAll();
                UnlockCamera();
            }

            void Done()
            {
                finished = true;
                running = false;
                Debug.LogFormat("Tutorial step '{0}' finished.", debugName);

                Action done = onDone;
                onDone = null;
                if (done != null)
                    done();
            }

            void LockCamera()
            {
                Camera camera = Camera.main;
                lockedCamera = camera != null ? camera.GetComponent<CameraController>() : null;
                if (lockedCamera != null)
                {
                    lockedCameraWasEnabled = lockedCamera.enabled;
                    lockedCamera.enabled = false;
                }
            }

            void UnlockCamera()
            {
                if (lockedCamera != null)
                {
                    lockedCamera.enabled = lockedCameraWasEnabled;
                    lockedCamera = null;
                }
            }
        }
    }
}
