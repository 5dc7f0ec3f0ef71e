/*
 * Adds a task-time label to the generic character panel icon. Setting a time shows the label, and
 * marking the icon empty hides it.
 */
using Core;
using Data.Person;
using Data.Quests;
using UnityEngine;
using UnityEngine.UI;
using View.UI.Base;

namespace View.UI.HUD.VisitorPanel
{
	[DisallowMultipleComponent]
	[AddComponentMenu("Kingdom/View/UI/HUD/Assistant Panel/Assistant Panel Icon")]
    public class HUDAssistantPanelIcon : HUDGenericCharacterPanelIcon
	{

		
		protected string taskTimeText { set { genericView.SetText("TaskTime", value); } }
		protected bool taskTimeActive { set { genericView.SetActive("TaskTime", value); } } 
		
		public virtual string txtTaskTime { set { taskTimeText = value; taskTimeActive = true; } }
		
		/// <summary>
		/// Setting empty to false shows the task-time label again, even if no time was set.
		/// </summary>
		public override bool empty { set { base.empty = value; taskTimeActive = !value; } }
		
	}
}
