/*
 * Declares two StaticEvent types, each with a parameterless Delegate used to send and handle it.
 */
using System;
using Core.EventSystem;

namespace Logic.DbgEvents
{
	public class OneMinuteLeftForQuestTimers : StaticEvent<OneMinuteLeftForQuestTimers.Delegate>
	{
		public delegate void Delegate();
	}

	public class DeleteSave : StaticEvent<DeleteSave.Delegate>
	{
		public delegate void Delegate();
	}
}
