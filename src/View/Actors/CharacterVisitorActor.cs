/*
 * Visitor actor that adds nothing to CharacterActor, limited to one per GameObject.
 */
namespace View.Actors
{
    using UnityEngine;

    [DisallowMultipleComponent]
    [AddComponentMenu("Kingdom/View/Actors/Character Visitor Actor")]
    public class CharacterVisitorActor : CharacterActor
    {
    }
}
