using UnityEngine;
using View.Actors;

namespace Presentation.Providers
{
    /// <summary>
    /// What character actors share through their presenter: the other actors and the selection
    /// cursors.
    /// </summary>
    public interface ICharacterActorSharedDataProvider : IActorSharedDataProvider
    {
        ICharacterActor GetActor(int id);
        GameObject GetCursorObject(CharacterCursorType type);
    }
}
