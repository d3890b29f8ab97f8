namespace PublishingManager6
{
    /// <summary>
    /// The manifest header's word for an upload action: Run it, or Skip its records.
    /// </summary>
    public enum UploadTaskAction
    {
        Run,
        Skip
    }
}
