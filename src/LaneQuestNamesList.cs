/*
 * Binds the generic sublist to LaneQuestNameItem entries without adding behaviour.
 */
using View.UI.Base;


public class LaneQuestNamesList : UIViewSubList<LaneQuestNameItem>
{
}
