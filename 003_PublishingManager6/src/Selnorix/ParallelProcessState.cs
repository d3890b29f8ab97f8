namespace Selnorix
{
    /// <summary>
    /// The state of a ParallelProcess; Wait is the state of one that has not run.
    /// </summary>
    public enum ParallelProcessState
    {
        Wait = 0,
        Running,
        Pausing,
        Paused,
        Canceling,
        Cancelled,
        Completed,
        Failed,
        Error
    }
}
