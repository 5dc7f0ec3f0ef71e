// The GUI root of the main scene, composed as the scene file would hold it: the HUD, every window as a child named after
// its GUIRoot field, the overhead canvas, effects, tooltip and tutorial message, and the HUD buttons' scene listeners.
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using View.UI;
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
            foreach (var part in new[] { "leftShadowPart", "rightShadowPart", "topShadowPart", "bottomShadowPart", "centerShadowPart" })
            {
                Composition.Add<Image>(gui.tutorialMsg.transform, part);
            }
            Composition.Add<DailyMainQuestViewItem>(gui.dailyQuests.transform, "mainQuestItem");

            var hud = gui.hud;
            hud.btnStorage.onClick.AddListener(gui.storage.Show);
            hud.btnSettings.onClick.AddListener(gui.settingsWnd.Show);
            hud.btnFriends.onClick.AddListener(gui.friendsList.Show);
            hud.btnHireAssistants.onClick.AddListener(gui.hireAssistants.Show);
            hud.btnVisitorQuests.onClick.AddListener(gui.visitorQuests.Show);
            hud.btnDailyBonus.onClick.AddListener(gui.dailyBonus.Show);
            hud.btnDailyQuests.onClick.AddListener(gui.dailyQuests.Show);
        }
    }
}
