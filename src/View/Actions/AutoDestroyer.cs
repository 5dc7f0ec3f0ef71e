/*
 * Destroys its own GameObject on its first Update: at once in the editor outside play mode, and
 * otherwise through deferred Destroy.
 */
using UnityEngine;

namespace View.Actions
{
    [ExecuteInEditMode]
    [DisallowMultipleComponent]
	class AutoDestroyer : MonoBehaviour
	{
		void Update() 
		{
			if (Application.isEditor && !Application.isPlaying) 
			{
				DestroyImmediate(gameObject);
			} 
			else 
			{
				Destroy(gameObject);
			}
		}
	}
}
