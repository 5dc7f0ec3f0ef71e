using UnityEngine;

namespace View.UI
{
    /// <summary>
    /// Marks the panel that tells of a save conflict between this device and the server; the
    /// loader finds it by this component.
    /// </summary>
    [DisallowMultipleComponent]
    [AddComponentMenu("Kingdom/View/UI/Save Conflict View")]
    public class SaveConflictView : MonoBehaviour
    {
    }
}
