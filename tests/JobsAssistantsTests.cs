/*
 * These tests play the full game through GameRun. Each starts the game, waits for run.Started,
 * then clicks object paths under /_GUIRoot and reads their texts, checking the result against the
 * assistant data found through GameCore. Two tests dispose the first run and start a second
 * GameRun on the same data path, which shows that training and offline work survive a restart.
 * Game and Hired look up the current game on every call, so they also work after the restart. Each
 * run ends by asserting that the game logged no error.
 */
using System;
using System.Linq;
using System.Threading;
using Data;
using Data.Person;
using Logic.Characters;
using Logic.Core;
using UnityEngine;
using Xunit;
using MoneyInfo = Core.Analytics.Analytics.MoneyInfo;

namespace Game.Tests
{
    /// <summary>
    /// Jobs of the assistants: hire, the details window (clients, work, reward, training, level-up),
    /// the HUD panels and the work done while the game was closed, played through the start's composition.
    /// </summary>
    [Collection("Engine")]
    public class JobsAssistantsTests
    {
        /// <summary>
        /// The details window, and below it the work panel with the client, start and collect
        /// buttons.
        /// </summary>
        const string details = "/_GUIRoot/assistantDetails";
        const string work = details + "/workInfoPanel";

        static GameCore Game()
        {
            // Looked up on every call, so after a restart it returns the new game's core rather
            // than the old one.
            return GameObject.Find("/_MainGame").GetComponentInChildren<GameCore>();
        }

        static bool Shown(string path)
        {
            return GameObject.Find(path) != null;
        }

        static PersonAssistantData[] Hired()
        {
            // Leaves out the temporary preview assistant, so Single() sees only trainers the
            // player actually hired.
            return Game().personManager.persons.Values.OfType<PersonAssistant>().Select(a => (PersonAssistantData)a.data)
                .Where(a => a.name != AssistentHireInfo.TMP_Assistant_Name).ToArray();
        }

        /// <summary>
        /// A tap on the person's figure in the club, once the person has walked in.
        /// </summary>
        static void ClickPerson(GameRun run, int id)
        {
            Transform actor = null;
            // The assignment inside the condition keeps the figure once it is found. The trailing
            // space in "C:" + id + " " keeps id 1 from matching a figure for id 12. This waits,
            // for 20 seconds at most, until the person is selectable and its figure is under
            // /Club.
            Assert.True(run.RunUntil(() => Game().personManager.GetPerson(id).data.isSelectable
                && (actor = GameObject.Find("/Club").transform.Cast<Transform>().FirstOrDefault(t => t.name.StartsWith("C:" + id + " "))) != null));
            Assert.True(EngineHost.Click(actor.gameObject));
        }

        static PersonAssistantData HireFirst(GameRun run)
        {
            // Hires the first listed trainer. Single fails if anyone else was already hired, so
            // this must run on a new game.
            Assert.True(run.RunUntil(() => run.Started));
            GameRun.Click("/_GUIRoot/hud/btnHireAssistants");
            GameRun.Click("/_GUIRoot/hireAssistants/hireItems/item0/btnHire");
            return Hired().Single();
        }

        /// <summary>
        /// From the HUD panel to the details window, the given number of clients, work until it is over, the reward collected.
        /// </summary>
        static void WorkOnce(GameRun run, PersonAssistantData assistant, int clients)
        {
            // Starts from the details window a collect leaves open, closes it, and reopens it
            // through the person's HUD panel.
            GameRun.Click(details + "/btnClose");
            ClickPerson(run, assistant.id);
            GameRun.Click("/_GUIRoot/hud/assistantPanel/assignBtn");
            for (int i = 0; i < clients; i++)
            {
                GameRun.Click(work + "/btnAddClient");
            }
            GameRun.Click(work + "/btnStartWork");
            // Waits in real time, 20 seconds at most, for the work to reach its end state.
            Assert.True(run.RunUntil(() => assistant.assistantState == AssistantState.WorkMax));
            ClickPerson(run, assistant.id);
            GameRun.Click("/_GUIRoot/hud/assistantPanel/detailsBtn");
            GameRun.Click(work + "/btnCollect");
        }

        [Fact]
        public void HireListsThreeTrainersAndHiringPaysTheCostUnlessMoneyIsShort()
        {
            using (var run = new GameRun())
            {
                Assert.True(run.RunUntil(() => run.Started));
                GameRun.Click("/_GUIRoot/hud/btnHireAssistants");
                const string items = "/_GUIRoot/hireAssistants/hireItems/";
                // The hire list shows three trainers, in this order, with their costs in the next
                // line.
                Assert.Equal(new[] { "Coach Max", "Coach Lisa", "Coach Nina" }, Enumerable.Range(0, 3).Select(i => GameRun.Text(items + "item" + i + "/assistantName")));
                Assert.Equal(new[] { "500", "1000", "20" }, Enumerable.Range(0, 3).Select(i => GameRun.Text(items + "item" + i + "/hireCost/item0/count")));
                Assert.Equal("10%", GameRun.Text(items + "item1/skillAmount"));
                Assert.True(Shown(items + "item2/portraitHolder/Portrait(Clone)"));

                GameRun.Click(items + "item0/btnHire");
                Assert.False(Shown("/_GUIRoot/hireAssistants"));
                Assert.Equal("Coach Max", Hired().Single().name);
                // After the 500-coin hire the HUD shows 99999499, which it may only do after a few
                // frames.
                Assert.True(run.RunUntil(() => GameRun.Text("/_GUIRoot/hud/coins") == "99999499"));

                // With 300 coins left the second trainer (1000 coins) is refused.
                var profile = Game().playerProfile;
                // Spends everything except 300 coins, below the 1000 the second trainer costs.
                Assert.True(profile.SpendMoney(new Cost(Cost.CostType.CoinsOnly, profile.coins - 300), new MoneyInfo("Test", "Spend"), false));
                GameRun.Click("/_GUIRoot/hud/btnHireAssistants");
                GameRun.Click(items + "item1/btnHire");
                // The refusal opens the confirm window with this header, takes no coins and hires
                // nobody.
                Assert.Equal("Not enough money", GameRun.Text("/_GUIRoot/confirmWnd/header"));
                Assert.Equal(300, profile.coins);
                Assert.Single(Hired());
                Assert.Empty(run.errors);
            }
        }

        [Fact]
        public void DetailsTakeClientsWorkCollectTrainCancelAndLevelUpWithBucks()
        {
            string dataPath;
            int exp;
            using (var run = new GameRun())
            {
                dataPath = run.dataPath;
                var assistant = HireFirst(run);
                var assistants = Game().assistants;
                var profile = Game().playerProfile;
                ClickPerson(run, assistant.id);
                GameRun.Click("/_GUIRoot/hud/assistantPanel/assignBtn");
                Assert.Equal("1", GameRun.Text(details + "/assistantLevel"));
                Assert.Equal("10%", GameRun.Text(details + "/assistantSkillAmount"));
                // A level 1 trainer needs 20 experience for the next level.
                Assert.Equal("0/20", GameRun.Text(details + "/experience"));

                // Without clients the work does not start.
                GameRun.Click(work + "/btnStartWork");
                Assert.Equal(AssistantState.Idle, assistant.assistantState);
                GameRun.Click(work + "/btnAddClient");
                GameRun.Click(work + "/btnAddClient");
                // The client limit is 2: a third add does nothing, and one removal shows 1/2.
                Assert.Equal("2/2", GameRun.Text(work + "/clients"));
                GameRun.Click(work + "/btnRemoveClient");
                Assert.Equal("1/2", GameRun.Text(work + "/clients"));
                GameRun.Click(work + "/btnAddClient");
                GameRun.Click(work + "/btnStartWork");
                // Starting the work closes the details window and assigns both clients.
                Assert.False(Shown(details));
                Assert.Equal(AssistantState.Work, assistant.assistantState);
                Assert.Equal(2, assistants.GetAssistentClients(assistant.id).Length);

                Assert.True(run.RunUntil(() => assistant.assistantState == AssistantState.WorkMax));
                // The reward and experience are read before collecting, so the coin and experience
                // changes after it can be checked.
                int reward = assistant.workData.rewardCoins, coins = profile.coins;
                exp = assistant.workData.rewardExpirience;
                Assert.True(reward > 0 && exp > 0);
                ClickPerson(run, assistant.id);
                GameRun.Click("/_GUIRoot/hud/assistantPanel/detailsBtn");
                Assert.Equal(reward.ToString(), GameRun.Text(work + "/reward/coins"));
                GameRun.Click(work + "/btnCollect");
                Assert.Equal(coins + reward, profile.coins);
                Assert.Equal(exp + "/20", GameRun.Text(details + "/experience"));
                Assert.Empty(assistants.GetAssistentClients(assistant.id));
                // Repeats full two-client work cycles until the 20 needed for the level is
                // reached.
                while (assistant.experience < 20)
                {
                    WorkOnce(run, assistant, 2);
                }

                // Kept so the experience left over after the level-up can be computed in the
                // second run.
                exp = assistant.experience;
                // Training switches the assistant to WorkoutIdle with quest objectives. Cancelling
                // returns it to Idle, clears the quest and shows the work panel again.
                GameRun.Click(details + "/btnTrain");
                Assert.Equal(AssistantState.WorkoutIdle, assistant.assistantState);
                Assert.True(Shown(details + "/questInfoPanel/objectives/item0"));
                GameRun.Click(details + "/btnCancelTrain");
                Assert.Equal(AssistantState.Idle, assistant.assistantState);
                Assert.Null(assistant.levelUpQuest);
                Assert.True(Shown(work));

                // Training is started again and left running across the restart.
                GameRun.Click(details + "/btnTrain");
                Assert.Empty(run.errors);
            }

            // The training goes on after a restart; level-up before the workout is done buys the missing steps for bucks.
            using (var run = new GameRun(dataPath))
            {
                Assert.True(run.RunUntil(() => run.Started));
                var assistant = Hired().Single();
                var profile = Game().playerProfile;
                ClickPerson(run, assistant.id);
                Assert.True(Shown("/_GUIRoot/hud/assistantPanel/stateDetailsRoot/WorkoutIdle/workcoutIdleObjectivesListRoot/item0"));
                GameRun.Click("/_GUIRoot/hud/assistantPanel/detailsBtn");
                GameRun.Click(details + "/questInfoPanel/btnLevelUp");
                // The bucks price is read from the confirm button and must be exactly what is
                // taken.
                int price = int.Parse(GameRun.Text("/_GUIRoot/confirmWithBucks/btnConfirm/price"));
                int bucks = profile.fitBucks;
                GameRun.Click("/_GUIRoot/confirmWithBucks/btnConfirm");
                Assert.Equal(bucks - price, profile.fitBucks);
                Assert.True(run.RunUntil(() => GameRun.Text(details + "/assistantLevel") == "2"));
                Assert.Equal("15%", GameRun.Text(details + "/assistantSkillAmount"));
                // Level 2 raises the skill to 15%. Experience keeps what was over 20 against the
                // new need of 50: 24 before the level-up shows as 4/50.
                Assert.Equal(exp - 20 + "/50", GameRun.Text(details + "/experience"));
                Assert.Equal(AssistantState.Idle, assistant.assistantState);
                Assert.Empty(run.errors);
            }
        }

        [Fact]
        public void HudPanelsShowTheStateOpenTheDetailsAndOfflineWorkIsRewardedAfterARestart()
        {
            string dataPath;
            DateTime finish;
            int id;
            using (var run = new GameRun())
            {
                dataPath = run.dataPath;
                var assistant = HireFirst(run);
                id = assistant.id;
                ClickPerson(run, id);
                Assert.Equal("Coach Max", GameRun.Text("/_GUIRoot/hud/assistantPanel/assistantName"));
                Assert.Equal("Waiting for work", GameRun.Text("/_GUIRoot/hud/assistantPanel/assistantStateDescription"));
                Assert.True(Shown("/_GUIRoot/hud/assistantPanel/stateDetailsRoot/Idle"));
                GameRun.Click("/_GUIRoot/hud/assistantPanel/assignBtn");
                Assert.Equal("Coach Max", GameRun.Text(details + "/assistantName"));
                GameRun.Click(work + "/btnAddClient");
                GameRun.Click(work + "/btnStartWork");
                // Kept so the test can wait until after this time with the game closed.
                finish = assistant.workData.workFininshTime;

                // The client's panel names its trainer and leads to it.
                var client = Game().assistants.GetAssistentClients(id).Single();
                // The client's panel names its trainer, and its button selects that trainer and
                // closes the client panel.
                ClickPerson(run, client);
                Assert.Equal("Trained by Coach Max", GameRun.Text("/_GUIRoot/hud/assistantClientPanel/clientDescription"));
                Assert.True(Shown("/_GUIRoot/hud/assistantClientPanel/portraitHolder/Portrait(Clone)"));
                GameRun.Click("/_GUIRoot/hud/assistantClientPanel/selectAssistantBtn");
                Assert.False(Shown("/_GUIRoot/hud/assistantClientPanel"));
                Assert.NotNull(GameRun.Text("/_GUIRoot/hud/assistantPanel/stateDetailsRoot/Work/assistentCoinsReward"));
                Assert.Empty(run.errors);
            }

            // The work ends while the game is closed.
            while (DateTime.UtcNow < finish)
            {
                // Real time passes with no game running, so the work can only finish during the
                // load.
                Thread.Sleep(200);
            }
            using (var run = new GameRun(dataPath))
            {
                Assert.True(run.RunUntil(() => run.Started));
                var assistant = Hired().Single();
                // On load the offline work is already complete and its reward is waiting.
                Assert.Equal(AssistantState.WorkMax, assistant.assistantState);
                int reward = assistant.workData.rewardCoins, coins = Game().playerProfile.coins;
                Assert.True(reward > 0);
                ClickPerson(run, id);
                Assert.Equal(reward.ToString(), GameRun.Text("/_GUIRoot/hud/assistantPanel/stateDetailsRoot/WorkMax/assistentCoinsRewardMax"));
                GameRun.Click("/_GUIRoot/hud/assistantPanel/detailsBtn");
                GameRun.Click(work + "/btnCollect");
                Assert.Equal(coins + reward, Game().playerProfile.coins);
                Assert.Equal(AssistantState.Idle, assistant.assistantState);

                // While a second trainer is selected, the first one's work ending leaves the panel on the second.
                GameRun.Click(work + "/btnAddClient");
                GameRun.Click(work + "/btnStartWork");
                // Hires the second trainer and selects her while the first one's work is still
                // running.
                GameRun.Click("/_GUIRoot/hud/btnHireAssistants");
                GameRun.Click("/_GUIRoot/hireAssistants/hireItems/item1/btnHire");
                ClickPerson(run, Hired().Single(a => a.id != id).id);
                Assert.True(run.RunUntil(() => assistant.assistantState == AssistantState.WorkMax));
                // The first trainer's work ending must not pull the HUD panel back to him.
                Assert.Equal("Coach Lisa", GameRun.Text("/_GUIRoot/hud/assistantPanel/assistantName"));
                Assert.True(Shown("/_GUIRoot/hud/assistantPanel/stateDetailsRoot/Idle"));
                Assert.Empty(run.errors);
            }
        }
    }
}
