/*
 * Defines the assistant's endless work task, which repeatedly walks to a random client and plays
 * an emote with it. idleType acts as the cycle state: IdleWalking while moving, IdleInteraction
 * during the emote, and back to Idle when the emote ends. OnUpdate starts a new cycle whenever it
 * sees Idle. The move and emote callbacks can arrive after deactivation, so they check active and
 * the assistant reference before acting.
 */
using Core.EventSystem;
using Data.Person;
using Data.Room;
using UnityEngine;
using System.Linq;

namespace Logic.Characters.Tasks
{
    public class TaskAssistantWork : Task {
        /// <summary>
        /// While true, a finished move returns early and leaves idleType at IdleWalking, so
        /// OnUpdate starts no new cycle.
        /// </summary>
        public bool personIsSelected = false;

        /// <summary>
        /// An idle client gets Facepalm or Dialog_Random; a working client always gets Support.
        /// </summary>
        private static readonly AnimationSocial[] clientIdleEmotions = new AnimationSocial[] { AnimationSocial.Facepalm, AnimationSocial.Dialog_Random };
        private static readonly AnimationSocial[] clientWorkEmotions = new AnimationSocial[] { AnimationSocial.Support };
        private PersonAssistant assistant = null;
        private PersonAssistantClient currentClient;
        private PersonAssistantClient interactionWithClient;

        public TaskAssistantWork(PersonAssistant assistant) : base(assistant){
            this.assistant = assistant;
            // Starting at Idle lets the first OnUpdate begin a cycle.
            person.idleType = Person.IdleType.Idle;
        }

        protected override bool isInterruptable => true;

        protected override bool OnStart() {
            // Deactivation clears assistant; a reactivated task takes it back.
            assistant = (PersonAssistant)person;
            person.idleType = Person.IdleType.Idle;
            return true;
        }
        private void StartInteractionLifecycle() {
            if (!active) return;
            currentClient = GetRandomClient();
            // With no client found, idleType stays Idle and the next update tries again.
            if (currentClient != null) {
                person.idleType = Person.IdleType.IdleWalking;
                if(currentClient.state == PersonState.Workout) {                    
                    // For a client in a workout, the destination is a point 0.25 of the way
                    // through the client's animation.
                    var pointFrom0To1OfClientAnimation = 0.25f;
                    MoveCharacterEvent.Send(person, new CharacterDestination(currentClient, pointFrom0To1OfClientAnimation), false, -1, OnMoveComplete);
                } else {
                    MoveCharacterEvent.Send(person, new CharacterDestination(currentClient), false, -1, OnMoveComplete);
                }
            }
        }

        private void OnMoveComplete(int personId, bool result) {          
            if (!active) return;
            if (assistant == null) return;
            if (personIsSelected) return;
            person.idleType = Person.IdleType.Idle;
            // Confirms the client still exists before any interaction is played.
            if (person.personManager.GetPerson(currentClient.id) != null) {
                // Requires a successful move, a client that is Idle or in a Workout, and a client
                // not already in an interaction.
                if (result && (currentClient.state == PersonState.Idle || currentClient.state == PersonState.Workout) && currentClient.idleType == Person.IdleType.Idle) {
                    person.idleType = Person.IdleType.IdleInteraction;
                    var isClientWorking = currentClient.state == PersonState.Workout;
                    var animation = GetRandomEmotion(isClientWorking);                    
                    CharacterLookAtEvent.Send(person, new CharacterDestination(currentClient), null);
                    PlayEmoteAnimationEvent.Send(person, animation, 1, false, OnEmotionCompleted);
                    // A working client is not disturbed; only the assistant plays its emote.
                    if (!isClientWorking) {
                        currentClient.idleType = Person.IdleType.IdleInteraction;
                        // Kept apart from currentClient because the next cycle can replace
                        // currentClient before this client's emote finishes.
                        interactionWithClient = currentClient;
                        CharacterLookAtEvent.Send(currentClient, new CharacterDestination(person), null);
                        PlayEmoteAnimationEvent.Send(currentClient, animation, 1, false, OnClientEmotionCompleted);
                    }
                }
            }            
        }

        private void OnClientEmotionCompleted() {
            interactionWithClient.idleType = Person.IdleType.Idle;
        }

        private AnimationSocial GetRandomEmotion(bool isClientWorking) {
            return !isClientWorking ? 
             clientIdleEmotions[Random.Range(0, clientIdleEmotions.Length)] : 
             clientWorkEmotions[Random.Range(0, clientWorkEmotions.Length)];
        }

        private void OnEmotionCompleted() {
            person.idleType = Person.IdleType.Idle;
		}

        private PersonAssistantClient GetRandomClient() {
            var clientsIds = ((PersonAssistantData)assistant.data).workData.clients;
            // Ids that resolve to nothing give null entries; such an entry, or a person that is
            // not a PersonAssistantClient, makes the result null.
            var clients = clientsIds.Select(c => person.personManager.GetPerson(c)).ToList();
            if (!clients.Any()) return null;
            return clients[Random.Range(0, clients.Count)] as PersonAssistantClient;
        }

        protected override void OnDeactivated() {
            // Stops the assistant only when it is idle and in the middle of an interaction.
            // Clearing assistant makes any pending OnMoveComplete return early.
            if (person.data.state == PersonState.Idle && person.idleType == Person.IdleType.IdleInteraction) {
                StopCharacterEvent.Send(person);
                person.idleType = Person.IdleType.Idle;
            }
            assistant = null;
        }

        protected override UpdateResult OnUpdate(float dt)
        {

            if (!active) return UpdateResult.Canceled;
            if (person.idleType == Person.IdleType.Idle) StartInteractionLifecycle();
            return UpdateResult.Running;
        }

        /// <summary>
        /// Returning false means this task cancels instead of restarting when its child queue runs
        /// out through cancellation.
        /// </summary>
        protected override bool OnChildCanceled() {
            return false;
        }
    }
}
