using System;
using UnityEngine;

namespace View.Actors.Settings
{
    /// <summary>
    /// Speeds and selection feedback shared by all character actors. Rotation speeds are in
    /// degrees per second (0 turns at once), movement speeds in world units per second.
    /// </summary>
    [Serializable]
    public class CharacterActorSettings
    {
        public float rotateToCameraSpeed = 360f;
        public float interactionRotationSpeed = 360f;
        public float moveStartRotationSpeed = 720f;
        public float movementWalkSpeed = 1f;
        public float movementRunSpeed = 2.5f;
        public float selectionPingTime = 0.15f;
        public Vector3 selectionPingScale = new Vector3(1.1f, 1.1f, 1.1f);
        [Tooltip("Materials replacement policy applied to portraits; empty for none.")]
        public string portraitMaterialPolicyName = string.Empty;
    }
}
