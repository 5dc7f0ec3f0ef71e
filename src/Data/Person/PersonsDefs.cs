/*
 * Defines person and assistant states, ten sportsman types, and animation enums for walking,
 * passive idle, salesman and chair sequences. It also declares the struct that persists person
 * data together with the sportsmen storage level.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Core.Advertisement;
using Data.PlayerProfile;
using Data.Quests;
using Data.Person.Info;

namespace Data.Person
{
    public enum PersonState
    {
        Entering,
        Idle,
        WorkoutPending,
        Workout,
        Leaving,
        Sentenced,
        ExerciseComplete,
    }

    public enum AssistantState
    {
        Idle,
        Workout,
        WorkoutIdle,
        WorkoutSentenced,
        Work,
        WorkMax,
    }

    /// <summary>
    /// Sportsman_0 through Sportsman_9 take values 0 through 9.
    /// </summary>
    public enum SportsmanType
    {
        Sportsman_0,
        Sportsman_1,
        Sportsman_2,
        Sportsman_3,
        Sportsman_4,
        Sportsman_5,
        Sportsman_6,
        Sportsman_7,
        Sportsman_8,
        Sportsman_9,
    }


    public enum AnimationWalking
    {
        Walking,
        Running,
        WalkingFast,
    }

    public enum AnimationIdlePassive
    {
        /// <summary>
        /// Random is set to -1, outside the run of numbered values. Default is 0, and Passive_0
        /// through Passive_3 follow as 1 through 4.
        /// </summary>
        Random              = -1,
        Default = 0,
        Passive_0,
        Passive_1,
        Passive_2,
        Passive_3,
    }

    public enum AnimationSalesman
    {
        Greeting,
        Sadness,
        Idle_0,
        Idle_1,
        Idle_2,
        Idle_3,
        Idle_4,
        Happiness,               
    }

    /// <summary>
    /// Members run in order: the in clip at 0, five cycle clips at 1 through 5, then the out clip
    /// at 6.
    /// </summary>
    public enum AnimationChair
    {
        Chair_anim_in,
        Chair_anim_cycle_0,
        Chair_anim_cycle_1,
        Chair_anim_cycle_2,
        Chair_anim_cycle_3,
        Chair_anim_cycle_4,
        Chair_anim_out,
    }

    public struct PersonsPersistentData
    {
        public List<PersonData>     personsData;
        public int                  sportsmenStorageLevel;
    }
}
