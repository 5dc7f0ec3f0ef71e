// The GUI root of the main scene, composed as the scene file would hold it: the HUD, every window as a child named after
// its GUIRoot field, the overhead canvas, effects, tooltip and tutorial message, and the HUD buttons' scene listeners.
using System.Linq;
using System.Reflection;
using Data.Person;
using UnityEngine;
using UnityEngine.UI;
using View.UI;
using View.UI.HUD.VisitorPanel;
using View.UI.OverheadUI;

namespace Start
{
    public static class Gui
    {
        public static void Build()
        {
            var root = new GameObject("_GUIRoot", typeof(Canvas));
            var gui = root.AddComponent<GUIRoot>();
            var overhead = new GameObject("overheadUI", typeof(Canvas), typeof(OverheadUIManager));
            overhead.transform.SetParent(root.transform, false);
            gui.overheadUICanvas = overhead.GetComponent<Canvas>();

            // Every view field of GUIRoot gets a child of its own name holding that view.
            foreach (var field in typeof(GUIRoot).GetFields(BindingFlags.Instance | BindingFlags.Public)
                .Where(f => typeof(Component).IsAssignableFrom(f.FieldType) && f.FieldType != typeof(Canvas)))
            {
                var view = new GameObject(field.Name, typeof(RectTransform));
                view.transform.SetParent(root.transform, false);
                field.SetValue(gui, view.AddComponent(field.FieldType));
            }
            gui.tooltip.gameObject.AddComponent<CanvasGroup>();
            gui.tooltip.gameObject.SetActive(false); // shown while a resource is pressed
            // The tutorial message: the shadow parts framing a target under rectRoot, a text hint panel on either side.
            var rectRoot = Composition.Add<RectTransform>(gui.tutorialMsg.transform, "rectRoot");
            foreach (var part in new[] { "leftShadowPart", "rightShadowPart", "topShadowPart", "bottomShadowPart", "centerShadowPart" })
            {
                Composition.Add<Image>(rectRoot, part);
            }
            foreach (var side in new[] { "Left", "Right" })
            {
                var panel = Composition.Add<RectTransform>(gui.tutorialMsg.transform, "messagePanel" + side);
                Composition.Add<Text>(panel, "descriptionText" + side);
                panel.gameObject.SetActive(false);
            }
            DailyQuestItem(Composition.Add<DailyMainQuestViewItem>(gui.dailyQuests.transform, "mainQuestItem").transform);

            // The daily quests window's objective group per quest kind, each with its own parts.
            var objectives = gui.dailyQuests.genericView.GetTransform("objectivesGrid");
            foreach (var group in new[]
            {
                new[] { "exercise", "exerciseIcon", "exerciseTier", "exerciseProgress", "exerciseCompleted" },
                new[] { "tier", "tierTier", "tierProgress", "tierCompleted" },
                new[] { "stats", "statsIcon", "statsProgress", "statsCompleted" },
                new[] { "equipment", "equipmentIcon", "equipmentProgress", "equipmentCompleted" },
                new[] { "visitor", "visitorProgress", "visitorCompleted" },
                new[] { "dailyBonus", "dailyBonusCompleted" },
                new[] { "ad", "adCompleted" },
                new[] { "dailyQeust", "dailyQuestProgress", "dailyQuestCompleted" },
                new[] { "attentionIcon" }
            })
            {
                var groupRoot = Composition.Add<RectTransform>(objectives, group[0]);
                foreach (var part in group.Skip(1))
                {
                    Composition.Add<RectTransform>(groupRoot, part);
                }
            }
            var skip = gui.dailyQuests.genericView.GetTransform("buySkipButton");
            foreach (var part in new[] { "btnSkipFitBucksIcon", "btnSkipDesc", "buySkipButtonCostText" })
            {
                Composition.Add<RectTransform>(skip, part);
            }

            var hud = gui.hud;
            gui.fx.coinsTarget = hud.genericView.GetTransform("coins");
            gui.fx.bucksTarget = hud.genericView.GetTransform("fitBucks");
            gui.fx.expTarget = hud.genericView.GetTransform("profileExp");
            gui.fx.platinumTarget = hud.genericView.GetTransform("btnStorage"); // platinum goes to the storage
            hud.btnStorage.onClick.AddListener(gui.storage.Show);
            hud.btnSettings.onClick.AddListener(gui.settingsWnd.Show);
            hud.btnFriends.onClick.AddListener(gui.friendsList.Show);
            hud.btnHireAssistants.onClick.AddListener(gui.hireAssistants.Show);
            hud.btnVisitorQuests.onClick.AddListener(gui.visitorQuests.Show);
            hud.btnDailyBonus.onClick.AddListener(gui.dailyBonus.Show);
            hud.btnDailyQuests.onClick.AddListener(gui.dailyQuests.Show);

            // The assistant panel holds a part per assistant state, named after it, with that state's own parts.
            var assistantPanel = hud.assistantPanel.genericView;
            var states = assistantPanel.GetTransform("stateDetailsRoot");
            foreach (var state in System.Enum.GetNames(typeof(AssistantState)))
            {
                Composition.Add<RectTransform>(states, state);
            }
            Composition.Add<HUDAssistantPanelIcon>(states.Find("Workout"), "workoutTaskIcon");
            assistantPanel.GetTransform("workcoutIdleObjectivesListRoot").SetParent(states.Find("WorkoutIdle"), false);
            Composition.Add<Text>(states.Find("Work"), "assistentCoinsReward");
            Composition.Add<Text>(states.Find("WorkMax"), "assistentCoinsRewardMax");
        }

        // A daily quest row's state icons, one shown at a time, under questStatusesRoot.
        public static void DailyQuestItem(Transform item)
        {
            var statuses = Composition.Add<RectTransform>(item, "questStatusesRoot");
            foreach (var state in new[] { "normal", "new", "waiting", "completed" })
            {
                Composition.Add<Image>(statuses, state + "QuestStateIcon");
            }
        }
    }
}
