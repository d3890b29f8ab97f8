namespace PublishingManager6
{
    /// <summary>
    /// One progress report of a process, which BaseParallelProcess.UpdateUploadProcess fills and
    /// posts to the task tile. It is a struct so it can be posted to the tile's thread.
    /// </summary>
    public struct TaskSummary
    {
        public ProcessKind ProcessKind { get; set; }
        public string Status { get; set; }
        public string Message { get; set; }
        public string ProgressText { get; set; }
        public int CompletePercentage { get; set; }
        /// <summary>
        /// The seconds a busy server asked to wait; 0 when there is no wait.
        /// </summary>
        public int WaitingTime { get; set; }
    }
}
