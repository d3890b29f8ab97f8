namespace Selnorix
{
    /// <summary>
    /// How a ParallelProcess runs; Default runs it on a worker thread.
    /// </summary>
    public enum ParallelProcessMethod
    {
        Default,
        Synchronous,
        Asynchronous,
        WorkerThread
    }
}
