namespace PM7.Core
{
    /// <summary>
    /// The code that starts the Hero server's answer to a file token request. PASS and
    /// ReceivedAndProcessed are the server's codes; the negative ones stand for answers it did not
    /// give.
    /// </summary>
    public enum FileTokenCase
    {
        JunkResponse = -2,
        EmptyResponse = -1,
        ReceivedAndProcessed = 1,
        PASS = 99
    }
}
