namespace Selnorix
{
    /// <summary>
    /// The status a process reports with its progress; the tile shows its name.
    /// </summary>
    public enum TaskStatus
    {
        Processing,
        Paused,
        Stop,
        Complete
    }
}
