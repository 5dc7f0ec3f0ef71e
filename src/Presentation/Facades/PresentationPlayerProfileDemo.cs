/*
 * Keeps the HUD's level text and experience bar in step with the profile by listening to the
 * global PlayerProfileUpdatedEvent instead of a bridged event.
 */
using System;
using Core.EventSystem;
using Data;
using Data.PlayerProfile;
using Logic.Facades.Interfaces.PlayerProfile;
using Logic.Helpers;
using Logic.Player;
using UnityEngine;
using UnityEngine.UI;
using View.UI;

namespace Presentation.Facades
{
    [DisallowMultipleComponent]
    [AddComponentMenu("Kingdom/Presentation/Facades/Presentation Player Profile Demo")]
    public class PresentationPlayerProfileDemo : PresentationPlayerProfileBase
    {
        protected void Awake()
        {
            StaticEvent<PlayerProfileUpdatedEvent.Delegate>.Event += OnPlayerProfileUpdatedEvent;
        }

        protected new void OnDestroy()
        {
            // The static event outlives this component, so the handler is removed here;
            // base.OnDestroy is called explicitly because this method hides the base one rather
            // than overriding it.
            base.OnDestroy();
            StaticEvent<PlayerProfileUpdatedEvent.Delegate>.Event -= OnPlayerProfileUpdatedEvent;
        }

        private void OnPlayerProfileUpdatedEvent()
        {
            gui.hud.profileLevel = logic.level.ToString();
            gui.hud.profileExpTxt = ExperienceLevels.GetExpRatioStr(logic.experience, logic.level);
            gui.hud.profileExpProgress = ExperienceLevels.GetExpRatio(logic.experience, logic.level);
        }
    }
}
