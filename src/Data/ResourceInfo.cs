using Data.PlayerProfile;

namespace Data
{
    /// <summary>
    /// Text ids of a resource's name and description, for its tooltip.
    /// </summary>
    public class ResourceInfo
    {
        public ResourceType resourceId;
        public string resourceNameLocId;
        public string resourceDescriptiontLocId;
    }
}
