using Data.Estate.Info;
using Data.Room;
using Presentation.Providers;
using UnityEngine;
using View.NavigationHelpers;
using View.Rooms;

namespace View.Actors
{
    /// <summary>
    /// A piece of equipment standing in a room. Init puts it on the cells of its placement, turned
    /// by its heading. Characters come to the nearest approach point, work at the working point of
    /// their exercise tier and leave from the nearest leaving point; without points set, one spot
    /// approachDistance in front of the equipment serves for approaching and leaving, and the
    /// equipment's own position for working. Selection shows selectionIndicator and pings the scale.
    /// </summary>
    [DisallowMultipleComponent]
    [AddComponentMenu("Kingdom/View/Actors/Equipment Actor")]
    public class EquipmentActor : Actor, IEquipmentActor
    {
        [Header("Placement")]
        [Tooltip("Cells the equipment covers at heading 0.")]
        public RoomCoordinates size = new RoomCoordinates(1, 1);

        [Header("Character points")]
        public Transform[] approachPoints;
        [Tooltip("One per exercise tier; the last one serves higher tiers.")]
        public Transform[] workingPoints;
        public Transform[] leavingPoints;
        [Tooltip("Distance in front of the equipment of the default approach and leaving point.")]
        public float approachDistance = 0.5f;
        public float workingMovementTransitionTime = 0.3f;
        public float workingRotationTransitionTime = 0.3f;
        public float leavingMovementTransitionTime = 0.3f;
        public float leavingRotationTransitionTime = 0.3f;

        [Header("Selection")]
        public GameObject selectionIndicator;
        public Vector3 selectionPingScale = new Vector3(1.1f, 1.1f, 1.1f);
        public float selectionPingTime = 0.15f;

        public IEquipmentInfo equipmentInfo { get; private set; }

        /// <summary>
        /// The character working on the equipment, or null.
        /// </summary>
        public Transform user { get; private set; }

        public void Init(IActorSharedDataProvider sharedDataProvider, int id, IEquipmentInfo equipmentInfo, RoomConductor roomConductor, DisplayMode displayMode)
        {
            this.equipmentInfo = equipmentInfo;
            Init(sharedDataProvider, id, roomConductor, displayMode, true);
            SetPlacement(equipmentInfo.placement);
            if (selectionIndicator != null)
            {
                selectionIndicator.SetActive(false);
            }
        }

        /// <summary>
        /// Puts the equipment centred on the cells of the placement, turned by heading quarter turns.
        /// </summary>
        public void SetPlacement(EquipmentPlacement placement)
        {
            if (roomConductor == null || placement.position == null)
            {
                return;
            }
            RoomCoordinates orientedSize = placement.heading % 2 == 0 ? size : new RoomCoordinates(size.y, size.x);
            Vector3 localPosition = roomConductor.coordsMapper.AlignPositionFromCellCoordinates(placement.position, orientedSize);
            Transform room = roomConductor.roomObject.transform;
            transform.position = room.TransformPoint(localPosition);
            transform.rotation = room.rotation * Quaternion.Euler(0f, placement.heading * 90f, 0f);
        }

        public override void SetSelection(bool selected)
        {
            base.SetSelection(selected);
            if (selectionIndicator != null)
            {
                selectionIndicator.SetActive(selected);
            }
            if (selected && selectionPingTime > 0f && selectionPingScale.magnitude > 0f)
            {
                LeanTween.scale(gameObject, selectionPingScale, selectionPingTime).setLoopPingPong(1);
            }
        }

        public NavigationPoint GetClosestApproachingPoint(Vector3 fromWorldPosition, int exerciseTier)
        {
            NavigationPoint point = GetClosestPoint(approachPoints, fromWorldPosition);
            point.movementTransitionTime = 0f;
            point.rotationTransitionTime = 0f;
            return point;
        }

        public NavigationPoint GetLeavingPoint(Vector3 fromWorldPosition)
        {
            NavigationPoint point = GetClosestPoint(leavingPoints != null && leavingPoints.Length > 0 ? leavingPoints : approachPoints, fromWorldPosition);
            point.movementTransitionTime = leavingMovementTransitionTime;
            point.rotationTransitionTime = leavingRotationTransitionTime;
            return point;
        }

        public NavigationPoint StartUsingEquipment(Transform user, int exerciseTier)
        {
            this.user = user;
            Transform point = null;
            if (workingPoints != null && workingPoints.Length > 0)
            {
                point = workingPoints[Mathf.Clamp(exerciseTier, 0, workingPoints.Length - 1)];
            }
            if (point == null)
            {
                point = transform;
            }
            return new NavigationPoint(point.position, point.rotation, workingMovementTransitionTime, workingRotationTransitionTime);
        }

        public void StopUsingEquipment()
        {
            user = null;
        }

        /// <summary>
        /// The point nearest to fromWorldPosition, facing the equipment; the default front point
        /// when none is set.
        /// </summary>
        NavigationPoint GetClosestPoint(Transform[] points, Vector3 fromWorldPosition)
        {
            Vector3 best = transform.position + transform.forward * approachDistance;
            float bestDistance = float.MaxValue;
            if (points != null)
            {
                foreach (Transform point in points)
                {
                    if (point != null)
                    {
                        float distance = (point.position - fromWorldPosition).sqrMagnitude;
                        if (distance < bestDistance)
                        {
                            bestDistance = distance;
                            best = point.position;
                        }
                    }
                }
            }
            Vector3 toEquipment = transform.position - best;
            toEquipment.y = 0f;
            Quaternion rotation = toEquipment != Vector3.zero ? Quaternion.LookRotation(toEquipment) : transform.rotation;
            return new NavigationPoint(best, rotation, 0f, 0f);
        }
    }
}
