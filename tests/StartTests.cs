using System.IO;
using Logic.Core;
using UnityEngine;
using UnityEngine.UI;
using View.UI;
using Xunit;

namespace Game.Tests
{
    [Collection("Engine")]
    public class StartTests
    {
        [Fact]
        public void NewPlayerStartsAndReturnsToTheSavedClub()
        {
            string dataPath;
            using (var run = new GameRun())
            {
                dataPath = run.dataPath;
                Assert.True(run.RunUntil(() => run.Started));
                var tip = GameObject.Find("/_GUIRootLoader").GetComponentInChildren<SplashScreenView>(true).genericView.GetComponent<Text>("tip");
                Assert.True(run.RunUntil(() => !string.IsNullOrEmpty(tip.text)));
                Assert.StartsWith("Tip: ", tip.text);
                Assert.True(run.RunUntil(() => File.Exists(Path.Combine(dataPath, "savegame.json"))));
                Assert.Equal("1", GameRun.Text("/_GUIRoot/hud/profileLevel"));
                Assert.Equal("99999999", GameRun.Text("/_GUIRoot/hud/coins"));
                Assert.Empty(run.errors);
            }
            using (var run = new GameRun(dataPath))
            {
                Assert.True(run.RunUntil(() => run.Started));
                Assert.Equal("1", GameRun.Text("/_GUIRoot/hud/profileLevel"));
                Assert.NotNull(GameObject.Find("/_MainGame").GetComponentInChildren<IGameCore>());
                Assert.Empty(run.errors);
            }
        }
    }
}
