namespace Logic.Serialization
{
    /// <summary>
    /// A persistent that holds several blocks. Its IPersistent members act on the current block;
    /// Reset selects the first block and MoveNext the next one (false once the last block was
    /// already current). SaveGame visits every block in this order in each phase.
    /// </summary>
    public interface IPersistentMulti
    {
        bool MoveNext();

        void Reset();
    }
}
