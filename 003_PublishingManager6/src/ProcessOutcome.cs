namespace PublishingManager6
{
    /// <summary>
    /// What became of one record in a process summary.
    /// </summary>
    public enum ProcessOutcome
    {
        Processed,
        Failed,
        Skipped
    }
}
