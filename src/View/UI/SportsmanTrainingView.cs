using System;
using UnityEngine;
using View.UI.Base;

namespace View.UI
{
    /// <summary>
    /// Training window of a piece of sport equipment: one row per training; a row's train button
    /// raises onExerciseSelected with the row's index.
    /// </summary>
    public class SportsmanTrainingView : UIBaseView
    {
        public event Action<int> onExerciseSelected;

        /// <summary>
        /// Row prefab; none makes each row in code.
        /// </summary>
        public GameObject itemPrefab;

        private UIViewSubList<SportsmanTrainingViewItem> _exercisesList;

        private UIViewSubList<SportsmanTrainingViewItem> exercisesList
        {
            get
            {
                if (_exercisesList == null)
                {
                    _exercisesList = UIViewSubListFactory<UIViewSubList<SportsmanTrainingViewItem>, SportsmanTrainingViewItem>.CreateUiList(genericView.GetTransform("exercises"), itemPrefab);
                    _exercisesList.OnItemSelected_Callback += OnItemSelected;
                }
                return _exercisesList;
            }
        }

        private void Awake()
        {
            BindCloseButton();
        }

        public void FillExercisesFields(SportTrainingViewData viewData)
        {
            genericView.SetText("header", viewData.headerText);

            exercisesList.UpdateItemsCount(viewData.exercises.Count);
            for (int i = 0; i < viewData.exercises.Count; i++)
            {
                SportsmanTrainingViewItem item = exercisesList[i];
                item.idx = i;
                item.SetData(viewData.exercises[i]);
            }
        }

        private void OnItemSelected(SportsmanTrainingViewItem item)
        {
            if (item != null && onExerciseSelected != null)
                onExerciseSelected(item.idx);
        }
    }
}
