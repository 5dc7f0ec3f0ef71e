using UnityEngine;

namespace View.PrefabResources
{
    /// <summary>
    /// A list of objects set in the scene: the rooms under "_Rooms", the planks of a quest board.
    /// </summary>
    [DisallowMultipleComponent]
    [AddComponentMenu("Kingdom/View/Prefab Resources/Game Objects Array")]
    public class GameObjectsArray : MonoBehaviour
    {
        public GameObject[] array = new GameObject[0];
    }
}
