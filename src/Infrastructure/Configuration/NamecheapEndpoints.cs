namespace Renrelia.Hostpanel.Plugins.Namecheap.Infrastructure.Configuration;

/// <summary>
/// Gateways, and which one a value names.
/// </summary>
/// <remarks>
/// There are two, and they are not interchangeable accounts: production and
/// sandbox keep separate credential sets and separate whitelists. In test mode
/// an explicit address that names the production host is refused rather than
/// obeyed. Only https addresses are accepted.
/// </remarks>
internal static class NamecheapEndpoints
{
    public const string Live = "https://api.namecheap.com/xml.response";

    public const string Sandbox = "https://api.sandbox.namecheap.com/xml.response";

    private const string LiveHost = "api.namecheap.com";

    /// <summary>The address to use, or <see langword="null"/> when the value is not acceptable.</summary>
    /// <remarks><see cref="Uri.AbsoluteUri"/> rather than the original string, so the request gets the parsed form.</remarks>
    public static string? Resolve(string? apiUrl, bool testMode)
    {
        // No override, the endpoint for the mode.
        if (string.IsNullOrWhiteSpace(apiUrl))
        {
            // An empty or whitespace-only value counts as no override.
            return testMode ? Sandbox : Live;
        }

        // The value is trimmed before parsing. An address carrying user info, a query string or a
        // fragment is refused outright rather than stripped, and so is anything not https.
        if (!Uri.TryCreate(apiUrl.Trim(), UriKind.Absolute, out Uri? uri)
            || uri.Scheme != Uri.UriSchemeHttps
            || uri.UserInfo.Length > 0
            || uri.Query.Length > 0
            || uri.Fragment.Length > 0)
        {
            return null;
        }

        // Test mode must not reach the production gateway.
        if (testMode && string.Equals(uri.Host, LiveHost, StringComparison.OrdinalIgnoreCase))
        {
            return null;
        }

        return uri.AbsoluteUri;
    }
}
