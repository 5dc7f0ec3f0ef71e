/*
 * Empty Unity component that takes all its behaviour from PresentationEquipmentManagerBase and is
 * tagged with the logic equipment manager interface.
 */
using Bridge;
using UnityEngine;

namespace Presentation.Facades
{
    /// <summary>
    /// Unity refuses to add a second copy of this component to the same GameObject.
    /// </summary>
    [BindBridgeInterface(typeof (Logic.Facades.Interfaces.EquipmentManager.ILogicEquipmentManager))]
    [AddComponentMenu("Kingdom/Presentation/Facades/Presentation Equipment Manager Demo")]
    [DisallowMultipleComponent]
    public class PresentationEquipmentManagerDemo : PresentationEquipmentManagerBase
    {
    }
}
