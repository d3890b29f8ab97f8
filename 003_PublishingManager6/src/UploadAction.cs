namespace PublishingManager6
{
    /// <summary>
    /// Where a record goes, as the manifest spells it in the action column and in the header.
    /// </summary>
    public enum UploadAction
    {
        Hero,
        Email,
        PMW,
        Ignore,
        Remove
    }
}
