namespace DORRATEC.NetworkService
{
    /// <summary>
    /// The codes a login returns: 0 the request completed, 1 the server answered 403, 2 any other
    /// failure.
    /// </summary>
    public enum LoginRequestStatus
    {
        Success = 0,
        AuthenticationFailed = 1,
        ErrorOccurred = 2
    }
}
