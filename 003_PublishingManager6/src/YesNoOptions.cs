namespace PublishingManager6
{
    /// <summary>
    /// The choices of a yes/no setting on the setup screen.
    /// </summary>
    public enum YesNoOptions
    {
        Yes,
        No
    }
}
