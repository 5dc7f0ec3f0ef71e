namespace Logic.Facades
{
    /// <summary>
    /// Whether a feature of the club can be used now, and if not, why: the gym is still locked, or
    /// the player needs the given level.
    /// </summary>
    public struct CanUseFeatureResult
    {
        public enum ResultType
        {
            CanUse,
            LockedGym,
            NeededLevel,
        }

        public ResultType type;
        public int level;

        public CanUseFeatureResult(ResultType type, int level)
        {
            this.type = type;
            this.level = level;
        }

        public bool canUse
        {
            get { return type == ResultType.CanUse; }
        }
    }
}
