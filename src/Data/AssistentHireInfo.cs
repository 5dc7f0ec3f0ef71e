/*
 * Describes one hireable assistant built from a table row: its id, localized name key, unlock
 * level, appearance ids, skills and hire cost. The methods tagged with a CSV name take raw column
 * text or numbers and convert them. SetPriceType and SetPriceAmount both write into the same
 * hireCost object, one setting its type and the other its value. SetSkillTypes parses a
 * comma-separated list into the skill array.
 */
using UnityEngine;
using Data.Person;
using System.Linq;
using System;

namespace Data
{
    public class AssistentHireInfo
    {
        public static readonly string TMP_Assistant_Name = "TMP_Assistant";
        public string id;
        public string locName;
        public int unlockLevel;
        public Cost hireCost = new Cost();
        public PersonAppearance.Gender gender = PersonAppearance.Gender.Male;
        public PersonAppearance.Race race = PersonAppearance.Race.White;
        public AssistentSkillType[] mySkillTypes;

        public int costumeTorsoId = 0;
        public int costumeLegsId = 0;
        public int bodyPartHeadId;
        public int bodyPartTorsoId;
        public int bodyPartLegsId;

        [FileSystem.CSVName("priceType")]
        public void SetPriceType(string type)
        {
            // Only "coins" and "fitBucks" are recognised. Any other text, including an empty
            // string, is logged as an error and falls back to coins-only, so the row still ends up
            // with a usable cost type.
            switch (type)
            {
                case "coins":
                    hireCost.type = Cost.CostType.CoinsOnly;
                    break;
                case "fitBucks":
                    hireCost.type = Cost.CostType.BucksOnly;
                    break;
                default:
                    Debug.LogErrorFormat("Found dad price type {0} when parsing {1}, set {2}",
                        type,
                        typeof(AssistentHireInfo).Name,
                        Cost.CostType.CoinsOnly.ToString());
                    hireCost.type = Cost.CostType.CoinsOnly;
                    break;
            }
        }

        [FileSystem.CSVName("priceAmount")]
        public void SetPriceAmount(int amount)
        {
            hireCost.value = amount;
        }

        [FileSystem.CSVName("skills")]
        public void SetSkillTypes(string types)
        {
            // Each comma-separated entry must match an AssistentSkillType member name exactly, and
            // matching is case-sensitive. An unknown name or an empty entry, such as from a
            // trailing comma, makes Enum.Parse throw instead of being skipped.
            mySkillTypes = types
                .Split(',')
                .Select(val => Enum.Parse(typeof(AssistentSkillType), val))
                .Cast<AssistentSkillType>()
                .ToArray();
        }
    }
}
