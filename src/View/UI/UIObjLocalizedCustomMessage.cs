/*
 * Shows a confirmation window with a localized header and message, but only in offline game mode
 * and while canShowMessage is set.
 */
using UnityEngine;
using Core;

namespace View.UI
{
	public class UIObjLocalizedCustomMessage : MonoBehaviour
	{
		Presentation.Base.BasePresentationCommon common;
		public string locHeaderId;

		public string locMessageId;

		public bool canShowMessage = true;

		public void ShowMessage()
		{
			if (PersistentCore.gameMode == GameMode.Offline && canShowMessage)
				common.gui.confirmWnd.OnCustom(Data.Loc.Get(locHeaderId), Data.Loc.Get(locMessageId), null, false, null);
		}
	}
}
