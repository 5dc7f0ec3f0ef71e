namespace Logic.Player
{
    /// <summary>
    /// The storage fill after a change: weighted count, capacity, their ratio, and whether a new
    /// item arrived since the storage window was last opened.
    /// </summary>
    public delegate void StorageUpdated(int countTotal, int capacity, float capacityRatio, bool haveNewItem);
}
