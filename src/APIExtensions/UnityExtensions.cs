using System.Collections.Generic;
using UnityEngine;

namespace APIExtensions
{
    public static class UnityExtensions
    {
        /// <summary>
        /// The T component of the active object found by name or path (as GameObject.Find); null
        /// when there is no such object or it has no T.
        /// </summary>
        public static T FindComponent<T>(this string objectPath)
        {
            var gameObject = GameObject.Find(objectPath);
            return gameObject != null ? gameObject.GetComponent<T>() : default(T);
        }

        /// <summary>
        /// Puts the transform's object and every object below it on the layer.
        /// </summary>
        public static void SetLayerRecursive(this Transform transform, int layer)
        {
            transform.gameObject.layer = layer;
            for (int i = 0; i < transform.childCount; i++)
            {
                transform.GetChild(i).SetLayerRecursive(layer);
            }
        }

        /// <summary>
        /// Every object below the transform, at any depth, that has the tag.
        /// </summary>
        public static GameObject[] FindDeepChildsWithTag(this Transform transform, string tag)
        {
            var result = new List<GameObject>();
            CollectChildsWithTag(transform, tag, result);
            return result.ToArray();
        }

        /// <summary>
        /// The T components of every object below the transform, at any depth, that has the tag.
        /// capacity is the expected count.
        /// </summary>
        public static List<T> GetComponentsInChildsForObjectsWithTag<T>(this Transform transform, string tag, int capacity)
        {
            var objects = new List<GameObject>(capacity);
            CollectChildsWithTag(transform, tag, objects);
            var result = new List<T>(capacity);
            foreach (var gameObject in objects)
            {
                result.AddRange(gameObject.GetComponents<T>());
            }
            return result;
        }

        static void CollectChildsWithTag(Transform transform, string tag, List<GameObject> result)
        {
            for (int i = 0; i < transform.childCount; i++)
            {
                var child = transform.GetChild(i);
                if (child.CompareTag(tag))
                {
                    result.Add(child.gameObject);
                }
                CollectChildsWithTag(child, tag, result);
            }
        }
    }
}
