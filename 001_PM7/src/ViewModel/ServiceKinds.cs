namespace PM7.ViewModel
{
    /// <summary>
    /// The kind of a service task; its name is the task caption and log prefix.
    /// </summary>
    public enum ServiceKinds
    {
        Email,
        PMW,
        Cleanup
    }
}
