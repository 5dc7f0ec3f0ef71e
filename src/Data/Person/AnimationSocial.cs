namespace Data.Person
{
    /// <summary>
    /// Social emotes a character can play; the value is passed to the animator as the "Social"
    /// parameter, so the order matters.
    /// </summary>
    public enum AnimationSocial
    {
        Greeting,
        Dialog_Random,
        Facepalm,
        Support,
        Refuse,
        Victory,
        VictoryJump,
    }
}
