/*
 * Defines a passer-by character that spawns in the "passerby_spawn" zone, has empty despawn, lobby
 * and idle zone names, and idles over the whole room. Both creation and loading replace its task
 * with a TaskIdle over the whole room.
 */
using Core.EventSystem;
using Data.Person;
using Data.Room;
using Logic.Characters.Tasks;

namespace Logic.Characters {
	public class PersonPasserby : Person {
		public static readonly string passerbySpawnRoomZoneName = "passerby_spawn";

		public PersonPasserby(IPersonManager personManager, PersonData personData) : base(personManager, personData) {
		}

		public override string spawnRoomZoneName => passerbySpawnRoomZoneName;
		public override string despawnRoomZoneName => string.Empty;
		public override string lobbyRoomZoneName => string.Empty;
		public override string idleZoneName => string.Empty;

		public override void OnPostCreate(bool needEnterTask = true) {
			base.OnPostCreate(needEnterTask);
			SetTask(new TaskIdle(this, CharacterDestination.wholeRoom));
			// Only a newly created passer-by is announced, with restored false; OnLoaded sets the
			// same idle task but sends no birth event.
			CharacterBirthEvent.Send(this, false, new CharacterDestination(passerbySpawnRoomZoneName));
		}

		public override void OnLoaded() {
			base.OnLoaded();
			SetTask(new TaskIdle(this, CharacterDestination.wholeRoom));
		}

		/// <summary>
		/// Left empty, so state changes cause no deselection or leaving, unlike the sportsman and
		/// visitor types.
		/// </summary>
		public override void OnStateChanged(PersonState oldState, PersonState newState) {
		}
	}
}
