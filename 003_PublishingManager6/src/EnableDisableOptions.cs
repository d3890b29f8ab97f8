namespace PublishingManager6
{
    /// <summary>
    /// The choices of an enable/disable setting on the setup screen.
    /// </summary>
    public enum EnableDisableOptions
    {
        Enable,
        Disable
    }
}
