using System;
using System.Globalization;
using GameAnalyticsSDK;

namespace Core.Analytics
{
    /// <summary>
    /// The game's analytics, sent to the GameAnalytics SDK. A game event is a design event; each of
    /// its parameters makes a design event "event:parameter" carrying a number as the event value,
    /// or "event:parameter:text" for any other value. Money flows are resource events (earned =
    /// source, spent = sink), tutorial steps are progression events.
    /// </summary>
    public class Analytics
    {
        public enum CustomDimension
        {
            Level,
        }

        /// <summary>
        /// What money was earned or spent on.
        /// </summary>
        public class MoneyInfo
        {
            public string itemType { get; private set; }
            public string itemId { get; private set; }

            public MoneyInfo(string itemType, string itemId)
            {
                this.itemType = itemType;
                this.itemId = itemId;
            }
        }

        public Analytics()
        {
            GameAnalytics.Initialize();
        }

        public void GameEvent(string eventName)
        {
            GameAnalytics.NewDesignEvent(eventName);
        }

        public void GameEvent(string eventName, string paramName, object paramValue)
        {
            SendParam(eventName, paramName, paramValue);
        }

        public void GameEvent(string eventName, GameEventParam[] eventParams)
        {
            if (eventParams == null || eventParams.Length == 0)
            {
                GameEvent(eventName);
                return;
            }

            foreach (var param in eventParams)
            {
                SendParam(eventName, param.name, param.value);
            }
        }

        public void AddMoneyEvent(string currency, float amount, string itemType, string itemId)
        {
            GameAnalytics.NewResourceEvent(GAResourceFlowType.Source, currency, amount, itemType, itemId);
        }

        public void SpendMoneyEvent(string currency, float amount, string itemType, string itemId)
        {
            GameAnalytics.NewResourceEvent(GAResourceFlowType.Sink, currency, amount, itemType, itemId);
        }

        public void TutorialStep(int step)
        {
            GameAnalytics.NewProgressionEvent(GAProgressionStatus.Complete, "Tutorial", step.ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Sets custom dimension slot 0, 1 or 2 (GameAnalytics' dimensions 01-03) to the value, e.g.
        /// "Level_5".
        /// </summary>
        public void SetCustomDimension(int index, CustomDimension dimension, int value)
        {
            var text = string.Format(CultureInfo.InvariantCulture, "{0}_{1}", dimension, value);
            switch (index)
            {
                case 0:
                    GameAnalytics.SetCustomDimension01(text);
                    break;
                case 1:
                    GameAnalytics.SetCustomDimension02(text);
                    break;
                case 2:
                    GameAnalytics.SetCustomDimension03(text);
                    break;
                default:
                    UnityEngine.Debug.LogErrorFormat("Analytics: no custom dimension slot {0} (0-2).", index);
                    break;
            }
        }

        static void SendParam(string eventName, string paramName, object paramValue)
        {
            var convertible = paramValue as IConvertible;
            if (convertible != null && IsNumber(convertible.GetTypeCode()))
            {
                GameAnalytics.NewDesignEvent(eventName + ":" + paramName, convertible.ToSingle(CultureInfo.InvariantCulture));
            }
            else
            {
                GameAnalytics.NewDesignEvent(eventName + ":" + paramName + ":" + Convert.ToString(paramValue, CultureInfo.InvariantCulture));
            }
        }

        static bool IsNumber(TypeCode typeCode)
        {
            return typeCode >= TypeCode.SByte && typeCode <= TypeCode.Decimal;
        }
    }
}
