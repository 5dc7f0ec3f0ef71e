/*
 * Shows a price as one row per currency or resource, or shows a single countdown row. The nested
 * Mediator is the public entry point: its SetView overloads forward to ShowTimer or ShowCost.
 * Whichever runs last wins, because both reset the timer field. While a timer is set, Update
 * rewrites the row every frame; once time runs out, it drops the timer and invokes onTimerFinished
 * a single time. RequestHint and RequestHideHint pass a row's resource and RectTransform on to
 * subscribers of the hint events.
 */
using System;
using System.Collections.Generic;
using Core.Timer;
using Data;
using Data.PlayerProfile;
using Presentation.Providers;
using UnityEngine;
using UnityEngine.Events;
using View.UI.Base;

namespace View.UI
{
    /// <summary>
    /// Shows what something costs, one line per currency or resource with what the player has
    /// against what is needed, or the time left of a timer (raising onTimerFinished when it runs
    /// out). The mediator takes the value to show.
    /// </summary>
    [DisallowMultipleComponent]
    [AddComponentMenu("Kingdom/View/UI/Cost View Sub List")]
    public class CostViewSubList : UIViewSubList<CostViewSubListItem>
    {
        /// <summary>
        /// Takes a timer or a cost and puts it on the list.
        /// </summary>
        public class Mediator
        {
            private readonly CostViewSubList list;

            public Mediator(CostViewSubList list)
            {
                this.list = list;
            }

            public void SetView(TimerFloat timer)
            {
                list.ShowTimer(timer);
            }

            public void SetView(Cost cost, IPlayerProfileInteractionProvider playerProfile)
            {
                list.ShowCost(cost, playerProfile);
            }
        }

        public UnityEvent onTimerFinished = new UnityEvent();

        public event Action<ResourceType, RectTransform> onShowHintRequest;
        public event Action onHideTooltipRequest;

        private Mediator _mediator;
        /// <summary>
        /// Non-null only while a countdown is shown; ShowCost clears it so a cost view stops
        /// ticking.
        /// </summary>
        private TimerFloat timer;

        public Mediator mediator
        {
            get
            {
                if (_mediator == null)
                    _mediator = new Mediator(this);
                return _mediator;
            }
        }

        void Update()
        {
            if (timer == null)
                return;

            ShowTimeLeft();
            // The timer is cleared before Invoke, so a listener that sets a new timer keeps it and
            // a fresh countdown starts.
            if (timer.secondsToFinish <= 0f)
            {
                timer = null;
                onTimerFinished.Invoke();
            }
        }

        public void RequestHint(CostViewSubListItem item)
        {
            if (onShowHintRequest != null)
                onShowHintRequest(item.resource, item.transform as RectTransform);
        }

        public void RequestHideHint()
        {
            if (onHideTooltipRequest != null)
                onHideTooltipRequest();
        }

        private void ShowTimer(TimerFloat newTimer)
        {
            timer = newTimer;
            // A timer gets one row. A null timer gets none and leaves timer null, so Update does
            // nothing.
            UpdateItemsCount(newTimer != null ? 1 : 0);
            if (newTimer == null)
                return;

            CostViewSubListItem item = this[0];
            item.owner = this;
            // ResourceType.None marks the row as not a resource, so a hint request from it carries
            // None.
            item.resource = ResourceType.None;
            item.icon = Resources.Load<Sprite>("UI/Icons/Timer");
            item.lacking = false;
            ShowTimeLeft();
        }

        private void ShowTimeLeft()
        {
            // Clamped so an overdue timer shows zero instead of a negative time.
            float seconds = Mathf.Max(0f, timer.secondsToFinish);
            this[0].countText = PrintHelper.GetTimeString(TimeSpan.FromSeconds(seconds));
        }

        private void ShowCost(Cost cost, IPlayerProfileInteractionProvider playerProfile)
        {
            timer = null;

            var lines = new List<CostLine>();
            if (cost != null)
            {
                switch (cost.type)
                {
                    case Cost.CostType.CoinsOnly:
                    case Cost.CostType.ResourcesAndCoins:
                    case Cost.CostType.Dollar:
                        if (cost.value > 0)
                            lines.Add(new CostLine(ResourceType.None, Cost.GetSpriteCoins(), playerProfile != null ? playerProfile.coins : -1, cost.value));
                        break;
                    case Cost.CostType.BucksOnly:
                    // Crystal costs share the bucks sprite and the fitBucks balance.
                    case Cost.CostType.Crystal:
                        if (cost.value > 0)
                            lines.Add(new CostLine(ResourceType.None, Cost.GetSpriteBucks(), playerProfile != null ? playerProfile.fitBucks : -1, cost.value));
                        break;
                }
                foreach (KeyValuePair<ResourceType, int> resource in cost.resources)
                {
                    // -1 stands for an unknown amount when there is no profile or no storage.
                    int have = playerProfile != null && playerProfile.storage != null ? playerProfile.storage.GetResourcesCount(resource.Key) : -1;
                    lines.Add(new CostLine(resource.Key, Cost.GetSprite(resource.Key), have, resource.Value));
                }
            }

            // A null cost gives no lines, so the list empties.
            UpdateItemsCount(lines.Count);
            for (int i = 0; i < lines.Count; i++)
            {
                CostLine line = lines[i];
                CostViewSubListItem item = this[i];
                item.owner = this;
                // idx follows line order: the coins or bucks line first, then resources in
                // dictionary order.
                item.idx = i;
                item.resource = line.resource;
                item.icon = line.icon;
                // With have 30 and need 50, the row reads "30/50" and is lacking. With have -1, it
                // reads just "50" and is never lacking.
                item.countText = line.have >= 0 ? line.have + "/" + line.need : line.need.ToString();
                item.lacking = line.have >= 0 && line.have < line.need;
            }
        }

        private struct CostLine
        {
            public readonly ResourceType resource;
            public readonly Sprite icon;
            public readonly int have;
            public readonly int need;

            public CostLine(ResourceType resource, Sprite icon, int have, int need)
            {
                this.resource = resource;
                this.icon = icon;
                this.have = have;
                this.need = need;
            }
        }
    }
}
