namespace PM7.Core
{
    /// <summary>
    /// The first field of the Hero server's answer to a session token request; EmptyResponse
    /// stands for an answer that gave none.
    /// </summary>
    public enum ConnectionCase
    {
        EmptyResponse,
        PASS,
        Waiting,
        FAIL
    }
}
