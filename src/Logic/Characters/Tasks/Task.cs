/*
 * Implements a task tree in which a task either runs its own hooks, when it has no children, or
 * forwards to the first child in its queue. Update runs the front child and, when that child
 * completes or cancels, removes it and starts the next one. When the queue empties, the parent
 * starts its own hooks again. Start, Abort, Activate and Deactivate all reach the leaf at the
 * front of the chain, and subclasses override only the protected virtual hooks.
 */
using System.Collections.Generic;

namespace Logic.Characters.Tasks {
	public abstract class Task {
		public enum UpdateResult {
			Running,
			Complete,
			//! Прерываем текущий таск (например, по состоянию персонажа не разрешает выполняться задачам
			Canceled
		}

		/// <summary>
		/// Initial list capacity only, not a limit on queued children.
		/// </summary>
		private readonly int childsCapacity = 8;
		protected List<Task> children;

		private Person _person;
		private bool _active;
		private bool _aborted;

		public Task(Person person) {
			_person = person;
			children = new List<Task>(childsCapacity);
		}

		/// <summary>
		/// Reports the interruptability of the leaf currently at the front of the chain.
		/// </summary>
		public bool interruptable => !hasChildren ? isInterruptable : children[0].interruptable;
		public Person person => _person;
		public bool hasChildren => children.Count > 0;
		public bool active => _active;
		protected virtual bool isInterruptable => false;

		/// <summary>
		/// Drops the whole child queue, or deactivates this task if it is a leaf, and then keeps
		/// newTask only if its Start succeeds. Returns false when newTask is null or fails to
		/// start, leaving this task deactivated with no children.
		/// </summary>
		public bool SetTask(Task newTask) {
			if(hasChildren) {
				children[0].Abort();
				children.Clear();
			} else {
				Deactivate();
			}

			if(newTask != null && newTask.Start()) {
				if(hasChildren) {
					children[children.Count - 1] = newTask;
				} else {
					children.Add(newTask);
				}
			}

			return hasChildren;
		}

		/// <summary>
		/// If this task is a leaf, newTask is started immediately and added only on success.
		/// Otherwise it is queued unstarted and is started when it reaches the front.
		/// </summary>
		public void AddTask(Task newTask) {
			if(newTask == null) return;
			if(!hasChildren) {
				Deactivate();
				if(newTask.Start()) children.Add(newTask);
			} else children.Add(newTask);
		}

		/// <summary>
		/// Checks this task first, then searches the children depth-first in queue order.
		/// </summary>
		public T FindTask<T>(bool recursive) where T : Task {
			if(this is T) return this as T;
			if(recursive) {
				foreach(var child in children) {
					var t = child.FindTask<T>(recursive);
					if(t != null) return t;
				}
			}
			return null;
		}

		public UpdateResult Update(float dt) {
			// A leaf that was aborted reports Canceled without running OnUpdate.
			if(!hasChildren) return _aborted ? UpdateResult.Canceled : OnUpdate(dt);
			var result = children[0].Update(dt);
			if(result == UpdateResult.Complete) {
				children.RemoveAt(0);
				if(hasChildren) return children[0].Start() ? UpdateResult.Running : UpdateResult.Canceled;
				// The queue is empty, so this task resumes its own work; a failed OnStart turns
				// into Canceled for the caller.
				return Start() ? UpdateResult.Running : UpdateResult.Canceled;
			}
			
			if(result == UpdateResult.Canceled) {
				children.RemoveAt(0);
				// Drops following siblings whose OnPreviousSiblingCanceled returns false. Example:
				// with [goto, kill] where goto cancels, kill keeps the default true and is
				// started.
				while(hasChildren && !children[0].OnPreviousSiblingCanceled()) {
					children.RemoveAt(0);
				}
				if(hasChildren) return children[0].Start() ? UpdateResult.Running : UpdateResult.Canceled;
				// All children are gone, so OnChildCanceled decides whether this task restarts or
				// cancels upward.
				return OnChildCanceled() && Start() ? UpdateResult.Running : UpdateResult.Canceled;
			}
			return result;
		}

		public bool Start() {
			if(!hasChildren) {
				if(OnStart()) {
					Activate();
					return true;
				}
				return false;
			}
			return children[0].Start();
		}

		public void Abort() {
			if(!hasChildren) {
				Deactivate();
				// Makes a later Update return Canceled; Activate clears the flag.
				_aborted = true;
			} else {
				children[0].Abort();
				children.Clear();
			}
			OnAborted();
		}

		protected void Activate() {
			if(!hasChildren) {
				_active = true;
				_aborted = false;
				OnActivated();
			} else children[0].Activate();
		}

		protected void Deactivate() {
			if(!hasChildren) {
				// The _active check stops OnDeactivated from running twice on repeated calls.
				if(_active) {
					_active = false;
					OnDeactivated();
				}
			} else children[0].Deactivate();
		}

		//! @return true - Успешно запущено
		protected virtual bool OnStart() {
			return true;
		}

		//! @return Статус обновления задачи
		protected virtual UpdateResult OnUpdate(float dt) {
			return UpdateResult.Running;
		}

		protected virtual void OnAborted() {
		}

		protected virtual void OnActivated() {
		}

		protected virtual void OnDeactivated() {
		}

		protected virtual bool OnPreviousSiblingCanceled() {
			return true;
		}

		protected virtual bool OnChildCanceled() {
			return true;
		}
	}
}
