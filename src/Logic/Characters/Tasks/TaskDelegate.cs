/*
 * Provides a Task whose hooks come from an Actions struct of optional delegates, each called with
 * the task itself. When a delegate is null, the hook falls back: start and both cancel checks
 * succeed, interruptability is false, and the update completes at once.
 */
using System;

namespace Logic.Characters.Tasks {
	public class TaskDelegate : Task {
		private readonly Actions actions;

		public TaskDelegate(Person person, Actions actions) : base(person) {
			this.actions = actions;
		}

		protected override bool isInterruptable => actions.isInterruptable != null && actions.isInterruptable(this);

		protected override bool OnStart() {
			return actions.onStart == null || actions.onStart(this);
		}

		protected override UpdateResult OnUpdate(float dt) {
			// With no onUpdate, the task completes on its first update, so onStart alone works as
			// a one-step action.
			return actions.onUpdate == null ? UpdateResult.Complete : actions.onUpdate(this);
		}

		protected override void OnAborted() {
			if(actions.onAborted != null) actions.onAborted(this);
		}

		protected override void OnActivated() {
			if(actions.onActivated != null) actions.onActivated(this);
		}

		protected override void OnDeactivated() {
			if(actions.onDeactivated != null) actions.onDeactivated(this);
		}

		protected override bool OnPreviousSiblingCanceled() {
			return actions.onPreviousSiblingCanceled == null || actions.onPreviousSiblingCanceled(this);
		}

		protected override bool OnChildCanceled() {
			return actions.onChildCanceled == null || actions.onChildCanceled(this);
		}

		/// <summary>
		/// Stored by value in the readonly field, so later changes to the caller's copy do not
		/// affect the task.
		/// </summary>
		public struct Actions {
			public Func<Task, bool> onStart;
			public Action<Task> onActivated;
			public Action<Task> onDeactivated;
			public Func<Task, UpdateResult> onUpdate;
			public Action<Task> onAborted;
			public Func<Task, bool> onPreviousSiblingCanceled;
			public Func<Task, bool> onChildCanceled;
			public Func<Task, bool> isInterruptable;
		}
	}
}
