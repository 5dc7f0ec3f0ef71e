/*
 * Holds the sport shop's save block and hands it out through shopData. The data object is created
 * with gameCore on first read, reset on default init or after a failed load, and replaced by a
 * successfully deserialized object. Serialize goes through shopData, so it never returns null.
 */
using System;
using Data;
using Logic.Serialization;
using UnityEngine;

namespace Logic.Facades
{
    /// <summary>
    /// The sport shop: its trainers (sport equipment) and consumables (sport resources) come from
    /// the tables; its resource entries are kept in the save.
    /// </summary>
    [AddComponentMenu("Kingdom/Logic/Facades/Logic Sport Shop")]
    [DisallowMultipleComponent]
    public class LogicSportShop : BaseLogicFacade, IPersistent
    {
        SportShopData data;

        public SportShopData shopData
        {
            get
            {
                // Creating the data on first access covers reads that happen before any load step
                // has run.
                if (data == null)
                    InitDefaultData();
                return data;
            }
        }

        public string propertyName { get { return propertyType.Name; } }

        public Type propertyType { get { return typeof(SportShopData); } }

        public void InitDefaultData()
        {
            data = new SportShopData(gameCore);
        }

        public bool Deserialize(object obj)
        {
            // A missing block keeps the existing data, which may still be null until shopData is
            // read.
            if (obj == null)
                return true;
            SportShopData loaded = obj as SportShopData;
            if (loaded == null)
                return false;
            data = loaded;
            return true;
        }

        public object Serialize()
        {
            return shopData;
        }

        public void OnPreLoad()
        {
        }

        public void OnLoaded(bool success)
        {
            if (!success)
                InitDefaultData();
        }

        public void OnPostLoad(TimeSpan timePassedSinceSave)
        {
        }

        public void OnLoadSkipped()
        {
        }
    }
}
