/*
 * Displays one day of a daily bonus row. A day number is written into every child Text, and one of
 * three child objects is shown depending on whether the day is past, today or upcoming. Child
 * references are looked up once in Awake, so both write-only properties rely on it having run.
 */
using UnityEngine;
using UnityEngine.UI;

namespace View.UI
{
    public class DailyBonusDayViewItem : MonoBehaviour
    {
        public enum DayType
        {
            PastDay,
            ToDay,
            NextDay
        }

        public int dayIdx { set { SetDayIdx(value); } }
        public DayType type { set { SetDayType(value); } }

        Text[] texts;
        GameObject pastDay;
        GameObject toDay;
        GameObject nextDay;

        void Awake()
        {
            pastDay = transform.FindChild("PastDay").gameObject;
            toDay = transform.FindChild("ToDay").gameObject;
            nextDay = transform.FindChild("NextDay").gameObject;
            // Passing true includes Text components on inactive children, so hidden day variants
            // get the label too.
            texts = gameObject.GetComponentsInChildren<Text>(true);
        }

        void SetDayIdx(int idx)
        {
            foreach (var t in texts)
            {
                // Index 3, for example, gives the localized dailyBonusDay string followed by a
                // space and 3.
                t.text = Data.Loc.Get("dailyBonusDay") + " " + idx.ToString();
            }
        }

        void SetDayType(DayType type)
        {
            pastDay.SetActive(type == DayType.PastDay);
            toDay.SetActive(type == DayType.ToDay);
            nextDay.SetActive(type == DayType.NextDay);
        }

    }
}
