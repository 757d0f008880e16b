namespace CYMERIX.TopoMap.Core.Dem;

/// <summary>
/// Error kinds returned from OpenTopography API requests.
/// </summary>
public enum OpenTopographyErrorKind
{
    /// <summary>API key was not provided.</summary>
    MissingApiKey = 0,
    /// <summary>API key is invalid or has been revoked.</summary>
    InvalidApiKey = 1,
    /// <summary>Rate limit has been exceeded; retry after delay.</summary>
    RateLimitReached = 2,
    /// <summary>No data available for the requested area.</summary>
    NoData = 3,
    /// <summary>Request is malformed or parameters are invalid.</summary>
    BadRequest = 4,
    /// <summary>Authentication failed.</summary>
    Unauthorized = 5,
    /// <summary>Server returned an error (5xx).</summary>
    ServerError = 6,
    /// <summary>Network-level failure (DNS, connection, etc.).</summary>
    Network = 7,
    /// <summary>Request timed out.</summary>
    Timeout = 8,
    /// <summary>Response is not valid or cannot be parsed.</summary>
    InvalidResponse = 9,
    /// <summary>The service answered with an empty file.</summary>
    EmptyResult = 10,
}
