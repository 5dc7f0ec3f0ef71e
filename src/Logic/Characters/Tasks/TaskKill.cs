/*
 * Asks the person manager to kill this person when the task activates, then keeps running and
 * cannot be interrupted.
 */
using UnityEngine;

namespace Logic.Characters.Tasks
{
    public class TaskKill : Task
    {
        public TaskKill(Person person)
            : base(person)
        {
        }

        protected override bool isInterruptable { get { return false; } }
        protected override void OnActivated()
        {
            person.personManager.KillCharacterRequest(person.id);
        }
        protected override UpdateResult OnUpdate(float dt)
        {
            return UpdateResult.Running;
        }
	}
}
