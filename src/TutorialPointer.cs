/*
 * Provides overhead UI with a world point: the object's position plus pointOffset, also computed
 * in edit mode. The interface's enabled flag maps to the component's enabled flag.
 */
using UnityEngine;
using UnityEngine.UI;

using View.UI.OverheadUI;

[ExecuteInEditMode]
public class TutorialPointer : MonoBehaviour, IWorldPositionProvider
{
    public Vector3 pointOffset;
    public Vector3 GetPoint()
    {
        return this.transform.position + pointOffset;
    }
    public bool allowUpdate { get; set; }


    #region IWorldPositionProvider
    public Vector3 GetWorldPosition()
    {
        return GetPoint();
    }

    bool IWorldPositionProvider.enabled { get { return this.enabled; } set { this.enabled = value; } }
    #endregion IWorldPositionProvider
}
