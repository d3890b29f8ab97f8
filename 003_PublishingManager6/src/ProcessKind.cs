namespace PublishingManager6
{
    /// <summary>
    /// One kind of work on a manifest record or on the Hero session; its name, split at the
    /// capitals, is the tile label.
    /// </summary>
    public enum ProcessKind
    {
        SystemUploadToHero,
        DocumentUploadToHero,
        DocumentConfirmToHero,
        DocumentSendByEmail,
        DocumentUploadPMW,
        DocumentRemove,
        EotUploadToHero,
        UploadToHero,
        ConnectionToHeroServer
    }
}
