using UnityEngine;

namespace View
{
    /// <summary>
    /// The storage room in the club: shows as many of its fill stages (crates, shelves) as the
    /// storage is full.
    /// </summary>
    [DisallowMultipleComponent]
    [AddComponentMenu("Kingdom/View/Storage Room View")]
    public class StorageRoomView : MonoBehaviour
    {
        /// <summary>
        /// Fill stages from emptiest to fullest.
        /// </summary>
        public GameObject[] fillStages = new GameObject[0];

        public void OnStorageUpdated(float capacityRatio)
        {
            int shown = Mathf.CeilToInt(Mathf.Clamp01(capacityRatio) * fillStages.Length);
            for (int i = 0; i < fillStages.Length; i++)
            {
                if (fillStages[i] != null)
                    fillStages[i].SetActive(i < shown);
            }
        }
    }
}
