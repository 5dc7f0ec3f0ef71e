using System;
using Bridge;
using Bridge.Binder;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public interface ITestLogic
    {
        void Ping();
    }

    public class TestLogic : MonoBehaviour, ITestLogic
    {
        public event Action<int> onValue;
        public int pings;

        public void Ping()
        {
            pings++;
        }

        public void Raise(int value)
        {
            onValue(value);
        }
    }

    [BindBridgeInterface(typeof(ITestLogic))]
    public class TestPresenter : MonoBehaviour
    {
        public ITestLogic logic;
        public int received;

        [BindBridgeSubscribe]
        void Subscribe(ITestLogic partner)
        {
            logic = partner;
        }

        [BindBridgeEvent("onValue")]
        void OnValue(int value)
        {
            received = value;
        }
    }

    [Collection("Engine")]
    public class BridgeTests
    {
        [Fact]
        public void PresenterBindsToItsLogicPartnerAndFailsWithoutOne()
        {
            var logicSide = new GameObject("logic");
            var logic = logicSide.AddComponent<TestLogic>();
            var presentationSide = new GameObject("presentation");
            var presenter = presentationSide.AddComponent<TestPresenter>();

            Assert.True(BindHelper.BindBridge(logicSide, presentationSide));
            logic.Raise(7);
            presenter.logic.Ping();
            Assert.Equal(7, presenter.received);
            Assert.Equal(1, logic.pings);

            BindHelper.UnbindBridge(logicSide, presentationSide);
            Assert.Throws<NullReferenceException>(() => logic.Raise(8));

            Assert.False(BindHelper.BindBridge(new GameObject("empty"), presentationSide));
            UnityEngine.Object.DestroyImmediate(logicSide);
            UnityEngine.Object.DestroyImmediate(presentationSide);
        }
    }
}
