namespace MantisUpdater
{
    /// <summary>
    /// Outcome of NetworkHelper.TestConnection.
    /// </summary>
    public enum ConnectionResult
    {
        /// <summary>No connection was tried.</summary>
        None,

        /// <summary>The login succeeded.</summary>
        Success,

        /// <summary>The host refused the login.</summary>
        AuthError,

        /// <summary>The host could not be reached.</summary>
        NetworkError,
    }
}
