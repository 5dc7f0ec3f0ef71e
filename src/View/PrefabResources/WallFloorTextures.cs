using System;
using UnityEngine;

namespace View.PrefabResources
{
    /// <summary>
    /// The wall and floor pictures of the interior shop, indexed by the paint id; an entry may
    /// have only a wall or only a floor.
    /// </summary>
    [DisallowMultipleComponent]
    [AddComponentMenu("Kingdom/View/Prefab Resources/Wall Floor Textures")]
    public class WallFloorTextures : MonoBehaviour
    {
        [Serializable]
        public struct WallFloor
        {
            public Sprite wall;
            public Sprite floor;
        }

        public WallFloor[] array = new WallFloor[0];
    }
}
