namespace PM7.Core
{
    /// <summary>
    /// The keys of the settings file, which are its element names; a new file holds them in this
    /// order.
    /// </summary>
    public enum DefaultSettings
    {
        AdditionalRecipients,
        AutomaticallyCloseProgram,
        BackupUpload,
        Body,
        CCMode,
        EmailAddress,
        EmailBatch,
        EmailQuota,
        EmailQuotaExprireationDateTime,
        EmailStartDateTime,
        ExternalHTMLPath,
        FTPNewConnection,
        IncludeRetyLog,
        IsCC,
        IsOverWriteEmail,
        Password,
        PausedSeconds,
        RemaingQutoa,
        ReplyMode,
        ReplyTo,
        SMTP,
        SMTPUsername,
        SMTPAuthorization,
        SMTPPort,
        SSL,
        StartPaused,
        Subject,
        TimeFrequencey,
        WindowState,
        DisableEmail,
        UserAuthorizeURL,
        FileAuthorizeURL,
        UploadUrlBase,
        PMWDocumentURL
    }
}
