/*
 * Holds serialized tuning values for character idle behaviour, edited in the Unity inspector under
 * two headers: timing and per-second chances for actions while unselected, and a wait before
 * actions while selected. The class only stores these defaults and does no range checks.
 */
using System;
using UnityEngine;

namespace Logic.Characters
{
	[Serializable]
	public class IdleSettings
	{
		[Header("Idle - unselected")]

		[Tooltip("Minimum Idle time without selection to start some idle-unselected actions (in seconds).")]
		public float timeIdleUnselectedToDoSomething = 10f;

		[Tooltip("Minimum Idle time without selection to try next idle-unselected action after first (in seconds).")]
		public float timeIdleUnselectedToDoNextAction = 5f;

		[Tooltip("Chance to start walking after \"Time Idle Unselected To Do Something\" passed, per each second after that (0 .. 1).")]
		public float idleWalkChancePerSecond = 0.1f;

		[Tooltip("Chance to run greeting emote after \"Time Idle Unselected To Do Something\" passed, per each second after that (0 .. 1).")]
		public float idleGreetingEmoteChancePerSecond = 0.1f;

		[Tooltip("Chance to start interaction with other character after \"Time Idle Unselected To Do Something\" passed, per each second after that (0 .. 1).")]
		public float idleInteractionChancePerSecond = 0.1f;
		/// <summary>
		/// These two bounds of the idle interaction emote time have no tooltip, so the inspector
		/// shows only their names.
		/// </summary>
		public float idleInteractionMinEmoteTime = 3f;
		public float idleInteractionMaxEmoteTime = 10f;

		[Header("Idle - selected")]

		[Tooltip("Minimum Idle time when selected to start some idle-selected actions (in seconds).")]
		public float timeIdleSelectedToDoSomething	 = 10f;
	}
}
