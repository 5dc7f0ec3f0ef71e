using System;
using UnityEngine;
using View.Actors;

namespace View.CameraHelpers
{
    /// <summary>
    /// Moves the main camera over the ground (the plane y = 0) without turning it. The look-at point
    /// is where the camera's view axis meets the ground; AutoMoveTo glides the camera so that point
    /// comes to the given x, z, and calls back true on arrival (false when another move takes
    /// over).
    /// </summary>
    [DisallowMultipleComponent]
    [AddComponentMenu("Kingdom/View/Camera Helpers/Camera Controller")]
    public class CameraController : MonoBehaviour
    {
        [Serializable]
        public class States
        {
            /// <summary>
            /// A window covers the view.
            /// </summary>
            public bool windowOpened;
        }

        [NonSerialized]
        public States states = new States();

        [Tooltip("Seconds an automatic move takes.")]
        public float autoMoveTime = 0.5f;

        int moveTweenId;
        Action<bool> moveCallback;

        public Vector3 GetLookAtPoint()
        {
            return GetGroundPoint(transform.position);
        }

        public void AutoMoveTo(float x, float z, Action<bool> onComplete = null)
        {
            CancelMove();
            Vector3 lookAt = GetLookAtPoint();
            Vector3 target = transform.position + new Vector3(x - lookAt.x, 0f, z - lookAt.z);
            moveCallback = onComplete;
            if (autoMoveTime > 0f)
            {
                moveTweenId = LeanTween.move(gameObject, target, autoMoveTime).setEase(LeanTweenType.easeOutCubic).setOnComplete(OnMoveComplete).id;
            }
            else
            {
                transform.position = target;
                OnMoveComplete();
            }
        }

        /// <summary>
        /// Centres the view on the actor.
        /// </summary>
        public void FocusCameraOnActor(ICharacterActor actor)
        {
            if (actor != null)
            {
                Vector3 position = actor.position;
                AutoMoveTo(position.x, position.z, null);
            }
        }

        /// <summary>
        /// How far the ground under the screen centre is from the ground under the given point of
        /// the screen (0..1 on each axis): adding it to a position and moving the camera there shows
        /// that position at the point.
        /// </summary>
        public Vector3 GetWorldOffsetForNormalizedScreenPoint(Vector2 normalizedScreenPoint)
        {
            Camera camera = GetComponent<Camera>();
            if (camera == null)
            {
                return Vector3.zero;
            }
            Vector3 center = GetGroundPoint(camera.ScreenToWorldPoint(new Vector3(Screen.width * 0.5f, Screen.height * 0.5f, 0f)));
            Vector3 point = GetGroundPoint(camera.ScreenToWorldPoint(new Vector3(Screen.width * normalizedScreenPoint.x, Screen.height * normalizedScreenPoint.y, 0f)));
            Vector3 offset = center - point;
            offset.y = 0f;
            return offset;
        }

        /// <summary>
        /// Where a ray from origin along the camera's view axis meets the ground; straight below
        /// origin when the camera does not look down.
        /// </summary>
        Vector3 GetGroundPoint(Vector3 origin)
        {
            Vector3 forward = transform.forward;
            if (forward.y < -Mathf.Epsilon)
            {
                float distance = -origin.y / forward.y;
                return origin + forward * distance;
            }
            return new Vector3(origin.x, 0f, origin.z);
        }

        void CancelMove()
        {
            if (moveTweenId != 0 && LeanTween.isTweening(moveTweenId))
            {
                LeanTween.cancel(moveTweenId);
                Action<bool> interrupted = moveCallback;
                moveCallback = null;
                if (interrupted != null)
                {
                    interrupted(false);
                }
            }
            moveTweenId = 0;
        }

        void OnMoveComplete()
        {
            moveTweenId = 0;
            Action<bool> done = moveCallback;
            moveCallback = null;
            if (done != null)
            {
                done(true);
            }
        }
    }
}
