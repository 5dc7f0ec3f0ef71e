/*
 * Runs the bridge binding for a pair of prefabs: one frame after Start it instantiates the logic
 * and presentation prefabs, binds them through BindHelper and, on success, parents both instances
 * under this object. A failed bind is undone and both instances are destroyed, while OnDestroy
 * unbinds a live pair.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Assertions;

namespace Bridge.Binder
{
    [DisallowMultipleComponent]
    public class BridgeBinder : MonoBehaviour
    {
        public GameObject logicSide;
        public GameObject presentationSide;

        private GameObject logicInstance = null;
        private GameObject presentationInstance = null;

        private void Start()
        {
            // Copies a debug setting, so Unity assertions either throw or just log from here on.
            Assert.raiseExceptions = Core.CoreDebugHacks.assertRaisesException;

            StartCoroutine(BindJob());
        }

        private void OnDestroy()
        {
            if (logicInstance != null && presentationInstance != null)
            {
                // Needs both instances; after Cleanup both fields are null, so a failed bind is
                // not unbound a second time.
                BindHelper.UnbindBridge(logicInstance, presentationInstance);
            }
        }

        private void Cleanup()
        {
            if (logicInstance != null)
            {
                Destroy(logicInstance);
                logicInstance = null;
            }
            if (presentationInstance != null)
            {
                Destroy(presentationInstance);
                presentationInstance = null;
            }
        }

        private IEnumerator BindJob()
        {
            if (logicSide != null && presentationSide != null)
            {
                Debug.LogFormat("BridgeBinder: Bind scheduled for next frame (current frame: {0})", Time.frameCount);
                // Resumes on the next frame, so the prefabs are instantiated after the Start calls
                // of objects already in the scene.
                yield return 0;

                Debug.LogFormat("BridgeBinder: Start binding (current frame: {0})...", Time.frameCount);
                logicInstance = Instantiate(logicSide);
                presentationInstance = Instantiate(presentationSide);

			    if(!BindHelper.BindBridge(logicInstance, presentationInstance))
			    {
                    // Unbinding comes before destruction because the failed bind may already have
                    // attached handlers or run subscribe methods on some of the components.
                    BindHelper.UnbindBridge(logicInstance, presentationInstance);
                    Cleanup();
                    yield break;
                }

                if (logicInstance != null)
                    logicInstance.transform.SetParent(transform, false);
                if (presentationInstance != null)
                    presentationInstance.transform.SetParent(transform, false);
                Debug.Log("BridgeBinder: Binding complete.");
            }
        }
    }
}
