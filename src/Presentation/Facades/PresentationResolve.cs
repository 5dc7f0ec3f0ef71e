/*
 * Forwards the static StorageIsFull event to the player profile's storage-full warning,
 * subscribing in Awake and unsubscribing in OnDestroy. It also gives callers a GUIRoot that is
 * found lazily.
 */
using System;
using Data;
using Data.Room;
using Logic.ResolveEvents;
using Logic.Rooms;
using Logic.Quests;
using UnityEngine;
using UnityEngine.Events;
using View.UI;
using Logic.Facades;
using Core;

namespace Presentation.Facades
{
    public class PresentationResolve : MonoBehaviour
    {
        protected GUIRoot _gui;
        protected PresentationPlayerProfileBase playerProfile;
        
        public GUIRoot gui { get { return GetGUI(); } }

        void Awake () {
            // Expects a PresentationPlayerProfileBase on the same GameObject; StorageIsFull calls
            // into it.
            playerProfile = GetComponent<PresentationPlayerProfileBase>();
            global::Core.EventSystem.StaticEvent<StorageIsFull.Delegate>.Event += StorageIsFull;
        }

        void OnDestroy() { 
            global::Core.EventSystem.StaticEvent<StorageIsFull.Delegate>.Event -= StorageIsFull;
        }        
        private void StorageIsFull()
        {
            playerProfile.WarnStorageIsFull();
        }

        /// <summary>
        /// On first access, finds the GameObject named _GUIRoot, then caches its GUIRoot component.
        /// </summary>
        private GUIRoot GetGUI() {
            if (_gui != null) return _gui;
            _gui = GameObject.Find("_GUIRoot").GetComponent<GUIRoot>();
            return _gui;
        }
                
    }
}
