using View.UI.Base;

namespace View.UI
{
    /// <summary>
    /// The workout objectives of an assistant.
    /// </summary>
    public class AssistantDetailsObjectiveList : UIViewSubList<AssistantDetailsObjectiveItem>
    {
    }
}
