namespace PublishingManager6
{
    /// <summary>
    /// The button the user chose in a dialog.
    /// </summary>
    public enum UserDecision
    {
        Yes,
        No,
        Cancel
    }
}
