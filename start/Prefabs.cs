// The prefabs the game loads or instantiates, composed as the Unity prefab assets would hold them: the game-mode
// prefabs PersistentCore loads by path (a BridgeBinder with a logic and a presentation side each), and the actors,
// overhead icons and setup assets the presenters' inspector fields point at.
using System.Linq;
using Bridge.Binder;
using Core.Network.Friends;
using CustomAssets.Lists;
using Data;
using Logic;
using Logic.Core;
using Logic.Estate;
using Logic.Facades;
using Logic.Player;
using Logic.Rooms;
using Logic.Shop;
using Presentation.Facades;
using UnityEngine;
using View.Actions;
using View.Actors;
using View.Actors.Setup;
using View.AnimatorHelpers;
using View.NavigationHelpers;
using View.PrefabResources;
using View.UI;
using View.UI.OverheadUI;
using Holder = View.UI.OverheadUI.Components.SingleActionIcon.Holder;

namespace Start
{
    /// <summary>
    /// Register fills the static fields first and builds the two game-mode prefabs last, because
    /// the presentation builders copy those fields into presenters. If the game modes were built
    /// earlier, their presenters would get null prefabs and a null character set.
    /// </summary>
    public static class Prefabs
    {
        /// <summary>
        /// The same strings are the keys the game-mode prefabs are registered under in Register.
        /// </summary>
        public const string mainGame = "GameModes/MainGame";
        public const string demoLevel = "GameModes/DemoLevel";

        /// <summary>
        /// Prefabs shared by several presenters, so every presenter that gets one of these holds
        /// the same instance. They stay null until Register runs.
        /// </summary>
        static SingleActionIcon singleIcon;
        static AnimatedActionIcon fadingIcon;
        static HintTextIcon hintIcon;
        static CharactersSetupDataSet characters;
        static GameObject equipment;
        static GameObject wallFloor;
        static GameObject[] cursors;

        public static void Register()
        {
            // CreatePrefab returns the GameObject, so GetComponent fetches the component that its
            // setup callback just added.
            singleIcon = EngineHost.CreatePrefab("SingleActionIcon", g => g.AddComponent<SingleActionIcon>()).GetComponent<SingleActionIcon>();
            fadingIcon = EngineHost.CreatePrefab("AnimatedActionIcon", g => g.AddComponent<AnimatedActionIcon>()).GetComponent<AnimatedActionIcon>();
            hintIcon = EngineHost.CreatePrefab("HintTextIcon", g => g.AddComponent<HintTextIcon>()).GetComponent<HintTextIcon>();
            // Characters stand one cell (0.1 m in the rooms' grid) in front of a piece.
            equipment = EngineHost.CreatePrefab("Equipment", g => g.AddComponent<EquipmentActor>().approachDistance = 0.1f);
            // Makes one entry per wall and floor shop item: an even id fills only the wall sprite
            // and an odd id fills only the floor sprite, both loaded from "Interior/" plus the
            // item name. For example, id 4 named "Brick" gives a wall of "Interior/Brick". The
            // entries follow the order of the table's Values.
            wallFloor = EngineHost.CreatePrefab("WallFloorTextures", g => g.AddComponent<WallFloorTextures>().array =
                DataTables.instance.wallFloorShopItems.Values.Select(item => item.id % 2 == 0
                    ? new WallFloorTextures.WallFloor { wall = Resources.Load<Sprite>("Interior/" + item.name) }
                    : new WallFloorTextures.WallFloor { floor = Resources.Load<Sprite>("Interior/" + item.name) }).ToArray());
            // Cursor order is Visitor 0, Sportsman 1, Assistant 2. Characters(presenter) takes
            // index 0 as the move-destination cursor.
            cursors = new[] { "Visitor", "Sportsman", "Assistant" }
                .Select(type => EngineHost.CreatePrefab("Cursor" + type, g => g.AddComponent<RememberParent>())).ToArray();
            // Must be set before the game modes are built, since Characters(presenter) copies this
            // field.
            characters = Characters();
            // Registered under a resource path so it can be found by that path. Gui.DailyQuestItem
            // receives the transform of the DailyQuestViewItem just added.
            EngineHost.RegisterPrefab("UI/ListViewItems/DailyQuestItem",
                EngineHost.CreatePrefab("DailyQuestItem", g => Gui.DailyQuestItem(g.AddComponent<DailyQuestViewItem>().transform)));

            EngineHost.RegisterPrefab(mainGame, GameMode("MainGame", MainLogic(), MainPresentation()));
            EngineHost.RegisterPrefab(demoLevel, GameMode("DemoLevel", DemoLogic(), DemoPresentation()));
        }

        /// <summary>
        /// Builds both side prefabs first, as arguments, then one prefab whose BridgeBinder refers
        /// to them.
        /// </summary>
        static GameObject GameMode(string name, GameObject logic, GameObject presentation)
        {
            return EngineHost.CreatePrefab(name, g =>
            {
                var binder = g.AddComponent<BridgeBinder>();
                binder.logicSide = logic;
                binder.presentationSide = presentation;
            });
        }

        /// <summary>
        /// Every logic component of the main game sits on one object.
        /// </summary>
        static GameObject MainLogic()
        {
            return EngineHost.CreatePrefab("Logic", g =>
            {
                g.AddComponent<GameCore>();
                g.AddComponent<PlayerProfileManager>();
                g.AddComponent<RoomManager>();
                g.AddComponent<EquipmentManager>();
                g.AddComponent<LogicShop>();
                g.AddComponent<LogicCharacterManagerGame>();
                g.AddComponent<LogicSportShop>();
                g.AddComponent<LogicSportAgency>();
                g.AddComponent<LogicSportsmen>();
                g.AddComponent<LogicAssistants>();
                g.AddComponent<LogicQuests>();
                g.AddComponent<SportLaneQuestLogic>();
                g.AddComponent<SportTimeQuestLogic>();
                g.AddComponent<SportsmanTrainingLogic>();
                g.AddComponent<LogicUltimateShop>();
                g.AddComponent<StyleWindowLogic>();
                g.AddComponent<HireAssistantsLogic>();
                g.AddComponent<AssistantDetailsLogic>();
                g.AddComponent<FriendsListLogic>();
                g.AddComponent<LogicJuiceBar>();
                g.AddComponent<LogicRankAchievements>();
                g.AddComponent<LocalNotifications>();
            });
        }

        /// <summary>
        /// Reads wallFloor, singleIcon, equipment, characters and cursors, so it runs only after
        /// Register has set them.
        /// </summary>
        static GameObject MainPresentation()
        {
            return EngineHost.CreatePrefab("Presentation", g =>
            {
                g.AddComponent<PresentationClubGame>().wallFloorTexturesPrefab = wallFloor;
                g.AddComponent<PresentationPlayerProfileGame>().storageOverheadIcon = new Holder { prefab = singleIcon };
                Characters(g.AddComponent<PresentationCharacterManagerGame>());
                g.AddComponent<PresentationEquipmentManagerBase>().equipmentActorPrefab = equipment;
                g.AddComponent<PresentationAssistants>().characterOverheadSingleActionIconPrefab = singleIcon;
                g.AddComponent<PresentationJuiceBar>();
                g.AddComponent<PresentationRankAchievements>();
                // Icon gives this presenter a single action icon prefab of its own, separate from
                // the shared singleIcon.
                g.AddComponent<SportTimeQuestPresenter>().overheadIcon = new Holder { prefab = Icon("TimeQuestIcon") };
                // Both skill presenters get separate but equal arrays, one sprite per skill type
                // name.
                g.AddComponent<HireAssistantsPresenter>().assistantSkillTypeIcons = Sprites("UI/Icons/AssistantSkill", typeof(AssistentSkillType));
                g.AddComponent<AssistantDetailsPresenter>().assistantSkillTypeIcons = Sprites("UI/Icons/AssistantSkill", typeof(AssistentSkillType));
                var friends = g.AddComponent<FriendsListPresenter>();
                friends.premadeCharacter = new Friend.Desc { name = "Coach Max", level = 1, gender = Friend.Gender.Male, avatar = Resources.Load<Sprite>("UI/Avatars/CoachMax") };
                // One default avatar per gender name, indexed like the Sprites result.
                friends.defaultAvatars = Sprites("UI/Avatars/Default", typeof(Friend.Gender));
                var quests = g.AddComponent<PresentationQuests>();
                // The empty setup callback leaves a bare object with only its Transform.
                quests.tutorialArrowPrefab = EngineHost.CreatePrefab("TutorialArrow", a => { });
                quests.overheadIconArrowPrefab = EngineHost.CreatePrefab("TutorialIconArrow", a => a.AddComponent<RectTransform>());
                g.AddComponent<PresentationSportsmen>();
                g.AddComponent<SportLaneQuestPresenter>().overheadIcon = new Holder { prefab = Icon("LaneQuestIcon") };
                g.AddComponent<SportsmanTrainingPresenter>();
                g.AddComponent<StyleWindowPresenter>();
                g.AddComponent<PresentationUltimateShop>();
                g.AddComponent<PresentationSettings>();
                g.AddComponent<TooltipPresenter>();
                g.AddComponent<PresentationResolve>();
            });
        }

        /// <summary>
        /// A smaller logic side: GameCoreDemo replaces GameCore, the demo character manager
        /// replaces the game one, and it has no shop, quests or assistants.
        /// </summary>
        static GameObject DemoLogic()
        {
            return EngineHost.CreatePrefab("LogicDemo", g =>
            {
                g.AddComponent<GameCoreDemo>();
                g.AddComponent<PlayerProfileManager>();
                g.AddComponent<RoomManager>();
                g.AddComponent<EquipmentManager>();
                g.AddComponent<LogicCharacterManagerDemo>();
            });
        }

        /// <summary>
        /// Uses the same character presenter type and the same shared setup as the main game, with
        /// demo club, profile and equipment presenters.
        /// </summary>
        static GameObject DemoPresentation()
        {
            return EngineHost.CreatePrefab("PresentationDemo", g =>
            {
                g.AddComponent<PresentationClubDemo>().wallFloorTexturesPrefab = wallFloor;
                g.AddComponent<PresentationPlayerProfileDemo>();
                Characters(g.AddComponent<PresentationCharacterManagerGame>());
                g.AddComponent<PresentationEquipmentManagerDemo>().equipmentActorPrefab = equipment;
            });
        }

        // A single action icon of its own name, so that its instance can be told apart among the overhead icons.
        static SingleActionIcon Icon(string name)
        {
            return EngineHost.CreatePrefab(name, g => g.AddComponent<SingleActionIcon>()).GetComponent<SingleActionIcon>();
        }

        /// <summary>
        /// Loads one sprite per enum name by appending the name directly to the path, so
        /// Friend.Gender's Male gives "UI/Avatars/DefaultMale". Enum.GetNames orders the names by
        /// their enum values, and a missing sprite leaves a null entry.
        /// </summary>
        static Sprite[] Sprites(string path, System.Type labels)
        {
            return System.Enum.GetNames(labels).Select(name => Resources.Load<Sprite>(path + name)).ToArray();
        }

        /// <summary>
        /// Shared by both game modes, so the main and demo presenters receive the same set, icons
        /// and cursors.
        /// </summary>
        static void Characters(PresentationCharacterManagerGame presenter)
        {
            presenter.charactersSetupDataSet = characters;
            presenter.characterOverheadIconPrefab = singleIcon;
            presenter.characterOverheadFadingIconPrefab = fadingIcon;
            presenter.hintTextIconPrefab = hintIcon;
            presenter.cursorPrefabs = cursors;
            presenter.moveDestinationCursorPrefab = cursors[0];
        }

        // One setup entry per person class: an actor prefab, and three body parts of three variations of three meshes.
        static CharactersSetupDataSet Characters()
        {
            var set = ScriptableObject.CreateInstance<CharactersSetupDataSet>();
            set.charactersSetupData = new[]
            {
                Character("PersonVisitor", typeof(CharacterVisitorActor)),
                Character("PersonSportsman", typeof(CharacterVisitorActor)),
                Character("PersonAssistantClient", typeof(CharacterVisitorActor)),
                Character("PersonAssistant", typeof(CharacterAssistantActor)),
                Character("PersonPasserby", typeof(CharacterPasserbyActor)),
            };
            return set;
        }

        /// <summary>
        /// Category values follow the list order: IdleComplete 0, IdlePassive 1, Walking 2,
        /// Equipment 3, Social 4. The router copies the two parameter names from setup, so the
        /// setup and the router name the same animator parameters.
        /// </summary>
        static CharacterSetupData Character(string personType, System.Type actorType)
        {
            var setup = new CharacterSetupData
            {
                characterTypeKey = new CharacterTypeKey { personTypeName = personType },
                animationCategoryParameter = "Category",
                animationSelectorParameter = "Selector",
                bodyParts = new[] { "Head", "Torso", "Legs" }.Select(BodyPart).ToArray(),
                animationsSetup = new[] { "IdleComplete", "IdlePassive", "Walking", "Equipment", "Social" }
                    .Select((name, i) => new CharacterSetupData.AnimationsSetupData { name = name, categoryParameterValue = i }).ToArray()
            };
            // The callback reads setup's parameter names, so setup is fully built before this
            // runs.
            setup.characterPrefab = EngineHost.CreatePrefab(personType, g =>
            {
                g.AddComponent<Animator>();
                // Both navigation components are added disabled, so neither is enabled on the
                // prefab itself.
                g.AddComponent<NavMeshAgent>().enabled = false;
                g.AddComponent<NavMeshObstacle>().enabled = false;
                g.AddComponent<NavigationController>();
                var router = g.AddComponent<AnimationCompleteRouter>();
                router.categoryParameter = setup.animationCategoryParameter;
                router.selectorParameter = setup.animationSelectorParameter;
                // actorType must derive from CharacterActor, or the cast throws. In Characters()
                // the first three person types share CharacterVisitorActor.
                var actor = (CharacterActor)g.AddComponent(actorType);
                // The HUD panels of assistants and their clients show a portrait.
                if (actor is CharacterAssistantActor || personType == "PersonAssistantClient")
                {
                    // Each qualifying character prefab gets its own "Portrait" prefab.
                    actor.portraitPrefab = EngineHost.CreatePrefab("Portrait", p => p.AddComponent<Animator>());
                }
            });
            return setup;
        }

        /// <summary>
        /// Three appearance sets, each a list of three mesh prefabs named part, variation, "_" and
        /// mesh. For example, "Head1_2" is variation 1, mesh 2. That makes 9 prefabs per part, 27
        /// per character and 135 for the five characters.
        /// </summary>
        static CharacterSetupData.BodyPart BodyPart(string part)
        {
            return new CharacterSetupData.BodyPart
            {
                appearanceSets = Enumerable.Range(0, 3).Select(variation =>
                {
                    var list = ScriptableObject.CreateInstance<GameObjectsList>();
                    list.array = Enumerable.Range(0, 3)
                        .Select(mesh => EngineHost.CreatePrefab(part + variation + "_" + mesh, g => g.AddComponent<SkinnedMeshRenderer>())).ToArray();
                    return list;
                }).ToArray()
            };
        }
    }
}
