using UnityEngine;

namespace View.Actors.Setup
{
    /// <summary>
    /// The setups of every kind of character; the first whose key matches a person is used.
    /// </summary>
    [CreateAssetMenu(menuName = "Kingdom/Characters Setup Data Set")]
    public class CharactersSetupDataSet : ScriptableObject
    {
        public CharacterSetupData[] charactersSetupData;
    }
}
