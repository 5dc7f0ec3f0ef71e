using Data.Estate.Info;
using View.Actors;

namespace Presentation.Providers
{
    public delegate void OnEquipmentSelected(int id, IEquipmentInfo equipmentInfo);
    public delegate void OnEquipmentDeselected(int id);

    /// <summary>
    /// The equipment presenter as characters and other presenters see it: the equipment actors and
    /// the equipment selection.
    /// </summary>
    public interface IEquipmentInteractionProvider
    {
        int selectedEquipmentId { get; }

        event OnEquipmentSelected onEquipmentSelected;
        event OnEquipmentDeselected onEquipmentDeselected;

        IEquipmentActor GetEquipmentActor(int id);
        void DeselectEquipmentIfSelectedRequest(int id);
    }
}
