using System;

namespace Logic.Serialization
{
    /// <summary>
    /// One block of the save game. SaveGame stores what Serialize returns under propertyName and
    /// hands it back to Deserialize as an object of propertyType. A load runs in phases over all
    /// persistents: OnPreLoad, then Deserialize (or InitDefaultData when the save has no such
    /// block), then OnLoaded, then OnPostLoad with the time since the save was written. Without a
    /// save, InitDefaultData and OnLoadSkipped run instead.
    /// </summary>
    public interface IPersistent
    {
        string propertyName { get; }

        Type propertyType { get; }

        void InitDefaultData();

        /// <summary>
        /// Takes the stored block (null when it was stored as null); false rejects it.
        /// </summary>
        bool Deserialize(object obj);

        object Serialize();

        void OnPreLoad();

        /// <summary>
        /// success is true when this block was read from the save and accepted.
        /// </summary>
        void OnLoaded(bool success);

        void OnPostLoad(TimeSpan timePassedSinceSave);

        void OnLoadSkipped();
    }
}
