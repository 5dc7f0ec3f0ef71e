namespace View.Actors
{
    /// <summary>
    /// The selection cursor a character shows; the value indexes the character presenter's
    /// cursorPrefabs.
    /// </summary>
    public enum CharacterCursorType
    {
        Visitor = 0,
        Sportsman = 1,
        Assistant = 2,
    }
}
