/*
 * Models one placed piece of equipment as a state machine over its EquipmentData. It moves through
 * assembly, an assembly-complete stage awaiting confirmation, idle, a pending and then a running
 * exercise, and, once worn to zero health, breakage and repair. Each state change goes through the
 * owning IEquipmentManager, and each step is announced as a static event of the kinds declared at
 * the end of the file. Timed phases share data.assemblyEndTime and run as a coroutine on the game
 * core. OnPostCreate starts assembly for new equipment, and OnPostLoad resumes or finishes timers
 * after a load.
 */
using System;
using System.Collections;
using Data;
using Data.Estate;
using Data.Estate.Info;
using Data.Estate.Static;
using Data.Person;
using Logic.Characters;
using Logic.Player;
using Logic.Rooms;
using Logic.Shop;
using Logic.Core;
using Core;
using Core.Analytics;
using UnityEngine;

namespace Logic.Estate
{
	/// <summary>
	/// Keeps no state of its own beyond currentJob; every IEquipmentInfo property reads straight
	/// through to data, so changes to data show at once.
	/// </summary>
	public class Equipment : IEquipmentInfo
	{
        public Equipment(IEquipmentManager equipmentManager, EquipmentData data)
        { 
			this.equipmentManager = equipmentManager; 
			this.data = data;

            currentJob = null;
		}

		public EquipmentData data { get; private set; }

		public IEquipmentManager equipmentManager { get; private set; }

		/// <summary>
		/// The running assembly or repair coroutine, or null, kept so that Destroy and the skip
		/// methods can stop it through the game core.
		/// </summary>
		private IEnumerator currentJob;

		// IEquipmentInfo interface

		public int id { get { return data.id; } }
		public EstateType estateType { get { return data.estateType; } }
		public Data.Room.EquipmentPlacement placement { get { return data.placement; } }
		public EquipmentState state { get { return data.state; } }
		public string roomName { get { return data.roomName; } }
		public string staticEquipmentName { get { return data.staticEquipmentName; } }
		public int occupantCharacterId { get { return data.occupantCharacterId; } }
		public DateTime assemblyEndTime { get { return data.assemblyEndTime; } }
		public int health { get { return data.health; } }
		public int upgradeLevel { get { return data.upgradeLevel; } }
		public bool isOccupied { get { return data.isOccupied; } }
		public bool isUsable { get { return data.isUsable; } }
		public bool isSelectable { get { return data.isSelectable; } }
		public bool isEditable { get { return data.isEditable; } }
		public bool canSellOrStore { get { return data.canSellOrStore; } }
		public bool isStatic { get { return data.isStatic; } }
		public bool isBroken { get { return data.isBroken; } }
		public bool isRepairing { get { return data.isRepairing; } }
		public bool isInavailable { get { return data.isInavailable; } }
		public bool isInDelivery { get { return data.isInDelivery; } }
		public bool affectsStyle { get { return data.affectsStyle; } }
		public bool isLocked { get { return data.isLocked; } }
		public StaticEquipmentID staticEquipmentId { get { return data.staticEquipmentId; } }


		/// <summary>
		/// The birth event, with restored false, is sent after the state and end time are set but
		/// before the assembly timer starts.
		/// </summary>
		public virtual void OnPostCreate()
		{
			StartAssembly(() => global::Core.EventSystem.StaticEvent<EquipmentBirthEvent.Delegate, Equipment, bool>.Send(this, false));
		}

		public virtual void OnPostLoad()
		{
			// For assembly and repair alike, an end time of DateTime.MinValue or one already in
			// the past completes at once, assembly as unskipped; otherwise the coroutine restarts
			// and waits out the time left.
			if (data.state == EquipmentState.Assembling)
			{
				if (data.assemblyEndTime == DateTime.MinValue || DateTime.UtcNow >= data.assemblyEndTime)
				{
					AssemblyComplete(false);
				}
				else
				{
					currentJob = AssemblyJob();

					equipmentManager.gameCore.StartCoroutine(currentJob);
				}
			}
			else if (data.isRepairing)
			{
				if (data.assemblyEndTime == DateTime.MinValue || DateTime.UtcNow >= data.assemblyEndTime)
				{
					RepairComplete();
				}
				else
				{
					currentJob = RepairJob();

					equipmentManager.gameCore.StartCoroutine(currentJob);
				}
			}
            else if (data.isBroken)
            {
				// Broken equipment only re-announces that it needs repair; its health stays as
				// loaded.
				global::Core.EventSystem.StaticEvent<EquipmentRepairRequiredEvent.Delegate, Equipment>.Send(this);
            }
        }

		/// <summary>
		/// Stops any running timer so a removed object does not later complete and change state
		/// through the manager.
		/// </summary>
		public virtual void Destroy()
		{
			if (currentJob != null)
			{
				equipmentManager.gameCore.StopCoroutine(currentJob);
                currentJob = null;
			}			
		}

		public virtual void StartPendingExercise(Person person, Data.Exercise exercise)
		{
			// Only idle equipment can be reserved; in any other state the call does nothing and
			// sends no event.
			if (data.state == EquipmentState.Idle)
			{
				equipmentManager.SetEquipmentState(this, EquipmentState.WorkPending);

				global::Core.EventSystem.StaticEvent<EquipmentStartPendingExerciseEvent.Delegate, Equipment>.Send(this);
			}
		}

		public virtual void StartExercise(Person person, bool restored, Data.Exercise exercise)
		{
			// A restored exercise may find the equipment already Working from the save; then the
			// occupant is set again but the state is left as it is. Other states ignore the call.
			if (data.state == EquipmentState.WorkPending || restored && data.state == EquipmentState.Working)
			{
				data.occupantCharacterId = person.id;
				if (data.state == EquipmentState.WorkPending) equipmentManager.SetEquipmentState(this, EquipmentState.Working);

				// The animation comes from the person's current workout rather than the exercise
				// argument, and the speed is fixed at 1.
				global::Core.EventSystem.StaticEvent<EquipmentStartExerciseEvent.Delegate, Equipment, bool, int, float>.Send(this, restored, person.data.workoutExercise.equipmentSubAnimation, 1.0f);
			}
		}

		public virtual void EndExercise(Data.Exercise exercise, bool abort = false)
		{
			// On abort only the occupant is cleared: health, state and events are left untouched.
			if (data.state == EquipmentState.Working)
			{
				data.occupantCharacterId = PersonData.InvalidId;
				if (!abort)
				{
                    // The tier indexes the manager's per-use cost ranges; a tier outside the
                    // array, such as -1 or any tier when the array is empty, leaves health
                    // unchanged and returns to Idle.
                    int exerciseTier = data.estateType.GetExerciseTier(exercise);
					EquipmentUseHPCosts[] useHPCosts = equipmentManager.useHPCosts;
                    if (useHPCosts.Length == 0)
                    {
                        UnityEngine.Debug.LogErrorFormat("Missing Equipments usage HP costs in Equipment Manager!", new object[0]);
                    }

					if (exerciseTier >= 0 && exerciseTier < useHPCosts.Length)
					{
						EquipmentUseHPCosts c = useHPCosts[exerciseTier];

						// When min is at least max the min alone is taken, so (30, 30) costs 30
						// and (50, 40) costs 50.
						if (c.minHPCost >= c.maxHPCost)
						{
							data.health -= c.minHPCost;
						}
                        else if (c.minHPCost < c.maxHPCost)
                        {
                            // Random.Range with ints excludes the upper bound, hence the +1: (30,
                            // 40) takes 30 to 40 inclusive.
                            data.health -= UnityEngine.Random.Range(c.minHPCost, c.maxHPCost+1);
						}

						// Health is clamped at zero, e.g. 25 minus 40 gives 0 and the equipment
						// becomes Broken.
						if (data.health <= 0)
						{
							data.health = 0;
                            equipmentManager.SetEquipmentState(this, EquipmentState.Broken);
						}
						else
						{
							equipmentManager.SetEquipmentState(this, EquipmentState.Idle);
						}
					}
					else
					{
						equipmentManager.SetEquipmentState(this, EquipmentState.Idle);
					}

					// The end event goes out before the repair-required event, so listeners to it
					// already see the Broken state.
					global::Core.EventSystem.StaticEvent<EquipmentEndExerciseEvent.Delegate, Equipment>.Send(this);

					if (data.isBroken)
					{
						global::Core.EventSystem.StaticEvent<EquipmentRepairRequiredEvent.Delegate, Equipment>.Send(this);
					}
				}
			}
		}

		public virtual void CancelPendingExercise(Data.Exercise exercise, bool abort = false) 
		{ 
			// Only pending work can be cancelled; with abort it returns to Idle without an event.
			if (data.state == EquipmentState.WorkPending)
			{
				equipmentManager.SetEquipmentState(this, EquipmentState.Idle);

				if (!abort)
				{
                    global::Core.EventSystem.StaticEvent<EquipmentCancelPendingExerciseEvent.Delegate, Equipment>.Send(this);
				}
			}
		}

		public virtual void SkipAssembly()
		{
			// A MinValue end time means no timed assembly is running, so there is nothing to skip.
			if (data.state == EquipmentState.Assembling && data.assemblyEndTime != DateTime.MinValue)
            {
                TimeSpan assemblyTimeRemaining = (data.assemblyEndTime - DateTime.UtcNow);
				// If the time has already run out the coroutine completes it, so nothing is
				// charged.
				if (assemblyTimeRemaining > TimeSpan.Zero)
                {
                    // Remaining time is rounded to whole seconds for pricing, e.g. 90.4 s gives
                    // GetSkipCost(90).
                    int assemblyTimeRemainingInt = Mathf.RoundToInt((float)assemblyTimeRemaining.TotalSeconds);

                    int bucksCost = DynamicPrice.GetSkipCost(assemblyTimeRemainingInt);
                    // A price of zero or less skips for free; otherwise the skip happens only if
                    // SpendMoney returns true.
                    if (bucksCost <= 0 || equipmentManager.gameCore.playerProfile.SpendMoney(new Cost(Cost.CostType.BucksOnly, bucksCost, 1), new Analytics.MoneyInfo("Skip", "Assembly"), false))
					{
						// The timer is stopped first so it cannot complete the assembly a second
						// time.
						if (currentJob != null)
						{
							equipmentManager.gameCore.StopCoroutine(currentJob);
                            currentJob = null;
						}

						AssemblyComplete(true);
					}
				}
			}
		}

		public virtual bool RepairEquipmentRequest(Cost repairCost, int repairResourcesAvailable, float timeSeconds)
		{			
			// Only broken equipment can be repaired; in any other state the method returns false.
			if (isBroken)
			{
				// When the player holds fewer resources than needed, e.g. a cost of 5 with 3
				// available, the repair is paid in bucks instead, at Cost.ResourcePriceInFitbucks
				// for that resource type.
				Cost finalRepairCost = ((repairCost.value > 0) && (repairCost.value > repairResourcesAvailable)) ? 
					new Cost(Cost.CostType.BucksOnly, Cost.ResourcePriceInFitbucks(repairCost.resourceType), 1) : repairCost;

				// A cost of zero or less is free; if payment fails the method returns false with
				// nothing changed.
				if (finalRepairCost.value <= 0 || equipmentManager.gameCore.playerProfile.SpendMoney(finalRepairCost, new Analytics.MoneyInfo("Repair", data.estateType.locNameId), false))
				{
					equipmentManager.SetEquipmentState(this, EquipmentState.Repairing);

					// Repair reuses assemblyEndTime as its deadline, which OnPostLoad reads to
					// resume it.
					data.assemblyEndTime = DateTime.UtcNow + TimeSpan.FromSeconds(timeSeconds);

					currentJob = RepairJob();

					equipmentManager.gameCore.StartCoroutine(currentJob);

                    global::Core.EventSystem.StaticEvent<EquipmentStartRepairEvent.Delegate, Equipment>.Send(this);

                    return true;
				}
			}

			return false;
		}

        public virtual void SkipRepairEquipmentRequest()
        {
            // Completes at once; this method takes no payment.
            if (isRepairing)
            {
                if (currentJob != null)
                {
                    equipmentManager.gameCore.StopCoroutine(currentJob);
                    currentJob = null;
                }

                RepairComplete();
            }
        }

		/// <summary>
		/// Moves to Idle without checking the current state.
		/// </summary>
		public virtual void ConfirmAssemblyComplete()
		{
			equipmentManager.SetEquipmentState(this, EquipmentState.Idle);

			global::Core.EventSystem.StaticEvent<EquipmentAssemblyCompleteConfirmedEvent.Delegate, Equipment>.Send(this);
		}

        public virtual bool UnlockRequest()
        {
            // Unlocking runs as a normal assembly; the unlocking event is sent once the state and
            // end time are set. Returns true when the unlock started.
            if (isLocked)
            {
                StartAssembly(() => global::Core.EventSystem.StaticEvent<EquipmentStartUnlockingEvent.Delegate, Equipment>.Send(this));
                return true;
			}
            return false;
        }


		/// <summary>
		/// WaitUntil checks the condition each frame. currentJob is cleared before completion so a
		/// later Destroy does not stop a finished coroutine.
		/// </summary>
		private IEnumerator AssemblyJob()
		{
			yield return new WaitUntil(() => (DateTime.UtcNow >= data.assemblyEndTime));

            currentJob = null;
			AssemblyComplete(false);
		}

		/// <summary>
		/// Same wait as AssemblyJob, ending in RepairComplete instead.
		/// </summary>
		private IEnumerator RepairJob()
        {
            yield return new WaitUntil(() => (DateTime.UtcNow >= data.assemblyEndTime));

            currentJob = null;
            RepairComplete();
        }

        /// <summary>
        /// With zero or negative assembly time no coroutine starts, and listeners receive the start
        /// and complete events within this one call.
        /// </summary>
        private void StartAssembly(System.Action intermediateDelegate)
        {
			// mark us as in assembly

			equipmentManager.SetEquipmentState(this, EquipmentState.Assembling);
			// The end time is absolute UTC, so it stays valid across saving and reloading.
			data.assemblyEndTime = DateTime.UtcNow + data.estateType.assemblyTime;
			
			if (intermediateDelegate != null) intermediateDelegate();

			// start time job if required

			if (data.estateType.assemblyTime > TimeSpan.Zero)
			{
				currentJob = AssemblyJob();

				equipmentManager.gameCore.StartCoroutine(currentJob);
			}

			// advise listeners

			global::Core.EventSystem.StaticEvent<EquipmentAssemblyStartEvent.Delegate, Equipment>.Send(this);

			// immediate completion if assembly time was zero

			if (data.estateType.assemblyTime <= TimeSpan.Zero)
			{
				AssemblyComplete(false);
			}
		}

		/// <summary>
		/// MinValue marks that no timer is pending. The state then waits at AssemblyComplete until
		/// ConfirmAssemblyComplete moves it to Idle.
		/// </summary>
		private void AssemblyComplete(bool skipped)
		{
			// mark us as ready 

			data.assemblyEndTime = DateTime.MinValue;

            equipmentManager.SetEquipmentState(this, EquipmentState.AssemblyComplete);

            // advise listeners

            global::Core.EventSystem.StaticEvent<EquipmentAssemblyCompleteEvent.Delegate, Equipment, bool>.Send(this, skipped);
		}

		private void RepairComplete()
		{
			// New health comes from the manager's range: equal bounds give that value, e.g. 100
			// and 100 give 100; 80 to 100 gives a random value including both ends; a min above
			// max falls back to initialHP.
			int minHP = equipmentManager.minHP;
			int maxHP = equipmentManager.maxHP;

			if (minHP == maxHP)
			{
				data.health = maxHP;
			}
			else if (minHP < maxHP)
			{
				data.health = UnityEngine.Random.Range(minHP, maxHP + 1);
			}
			else
			{
				data.health = equipmentManager.initialHP;
			}

			data.assemblyEndTime = DateTime.MinValue;

			equipmentManager.SetEquipmentState(this, EquipmentState.Idle);

			global::Core.EventSystem.StaticEvent<EquipmentEndRepairEvent.Delegate, Equipment>.Send(this);
		}
	}

	/// <summary>
	/// Serializable so arrays of these can be edited in the Unity inspector and stored with
	/// serialized fields.
	/// </summary>
	[System.Serializable]
	public struct EquipmentUseHPCosts
	{
		public int minHPCost;
		public int maxHPCost;

		public EquipmentUseHPCosts(int minHPCost, int maxHPCost)
		{
			this.minHPCost = minHPCost;
			this.maxHPCost = maxHPCost;
		}
	}
}


namespace Logic.Estate
{
	/// <summary>
	/// Each event class only fixes the signature used by Send: the nested Delegate's parameters
	/// match the type arguments after it.
	/// </summary>
	public class EquipmentBirthEvent : global::Core.EventSystem.StaticEvent<EquipmentBirthEvent.Delegate, Estate.Equipment, bool>
	{
		/// <summary>
		/// Equipment sends restored as false from OnPostCreate.
		/// </summary>
		public delegate void Delegate(Estate.Equipment equipment, bool restored);
	}

    public class EquipmentDeathEvent : global::Core.EventSystem.StaticEvent<EquipmentDeathEvent.Delegate, int>
    {
        public delegate void Delegate(int id);
    }

	public class BindStaticEquipmentEvent : global::Core.EventSystem.StaticEvent<BindStaticEquipmentEvent.Delegate, Data.Estate.Static.StaticEquipmentID, Estate.Equipment>
	{
		public delegate void Delegate(Data.Estate.Static.StaticEquipmentID staticEquipmentId, Estate.Equipment equipment);
	}
	
	public class EquipmentSelectionEvent : global::Core.EventSystem.StaticEvent<EquipmentSelectionEvent.Delegate, Estate.Equipment, bool>
	{
		public delegate void Delegate(Estate.Equipment equipment, bool selected);
	}
	
	public class EquipmentStartPendingExerciseEvent : global::Core.EventSystem.StaticEvent<EquipmentStartPendingExerciseEvent.Delegate, Estate.Equipment>
	{
		public delegate void Delegate(Estate.Equipment equipment);
	}
	
	public class EquipmentCancelPendingExerciseEvent : global::Core.EventSystem.StaticEvent<EquipmentCancelPendingExerciseEvent.Delegate, Estate.Equipment>
	{
		public delegate void Delegate(Estate.Equipment equipment);
	}
	
	public class EquipmentStartExerciseEvent : global::Core.EventSystem.StaticEvent<EquipmentStartExerciseEvent.Delegate, Estate.Equipment, bool, int, float>
	{
		public delegate void Delegate(Estate.Equipment equipment, bool restored, int exerciseAnimation, float speed);
	}
	
	public class EquipmentEndExerciseEvent : global::Core.EventSystem.StaticEvent<EquipmentEndExerciseEvent.Delegate, Estate.Equipment>
	{
		public delegate void Delegate(Estate.Equipment equipment);
	}
	
	public class EquipmentPreviewModeChangedEvent : global::Core.EventSystem.StaticEvent<EquipmentPreviewModeChangedEvent.Delegate, Estate.Equipment>
	{
		public delegate void Delegate(Estate.Equipment equipment);
	}
	
	public class EquipmentEditModeEvent : global::Core.EventSystem.StaticEvent<EquipmentEditModeEvent.Delegate, Estate.Equipment, bool>
	{
		public delegate void Delegate(Estate.Equipment equipment, bool canSellOrStore);
	}
	
	public class EquipmentAssemblyStartEvent : global::Core.EventSystem.StaticEvent<EquipmentAssemblyStartEvent.Delegate, Estate.Equipment>
	{
		public delegate void Delegate(Estate.Equipment equipment);
	}
	
	public class EquipmentAssemblyCompleteEvent : global::Core.EventSystem.StaticEvent<EquipmentAssemblyCompleteEvent.Delegate, Estate.Equipment, bool>
	{
		/// <summary>
		/// skipped is true only when SkipAssembly cut the timer short.
		/// </summary>
		public delegate void Delegate(Estate.Equipment equipment, bool skipped);
	}
	
	public class EquipmentAssemblyCompleteConfirmedEvent : global::Core.EventSystem.StaticEvent<EquipmentAssemblyCompleteConfirmedEvent.Delegate, Estate.Equipment>
	{
		public delegate void Delegate(Estate.Equipment equipment);
	}

	public class EquipmentRepairRequiredEvent : global::Core.EventSystem.StaticEvent<EquipmentRepairRequiredEvent.Delegate, Estate.Equipment>
	{
        public delegate void Delegate(Estate.Equipment equipment);
	}

	public class EquipmentStartRepairEvent : global::Core.EventSystem.StaticEvent<EquipmentStartRepairEvent.Delegate, Estate.Equipment>
	{
        public delegate void Delegate(Estate.Equipment equipment);
	}

	public class EquipmentEndRepairEvent : global::Core.EventSystem.StaticEvent<EquipmentEndRepairEvent.Delegate, Estate.Equipment>
	{
        public delegate void Delegate(Estate.Equipment equipment);
	}

    public class EquipmentStartUnlockingEvent : global::Core.EventSystem.StaticEvent<EquipmentStartUnlockingEvent.Delegate, Estate.Equipment>
	{
		public delegate void Delegate(Estate.Equipment equipment);
	}

	public class EquipmentUpgradedEvent : global::Core.EventSystem.StaticEvent<EquipmentUpgradedEvent.Delegate, Equipment, int>
	{
		public delegate void Delegate(Equipment equipment, int newUpgradeLevel);
	}
}
