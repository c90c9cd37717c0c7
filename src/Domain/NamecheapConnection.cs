using System.Text;
using Renrelia.Hostpanel.Plugins.Namecheap.Infrastructure.Configuration;
using Hostpanel.Sdk.Plugins.Registrar;

namespace Renrelia.Hostpanel.Plugins.Namecheap.Domain;

/// <summary>
/// What a single request needs to know about the account it is made for.
/// </summary>
/// <remarks>
/// The <see cref="ApiUser"/>, the <see cref="ApiKey"/>, the <see cref="ClientIp"/>
/// the account whitelists, and the gateway, which is per connection because
/// production and sandbox keep separate accounts and whitelists.
///
/// The user and the key are masked when the record is printed.
/// </remarks>
public sealed record NamecheapConnection(
    string ApiUser,
    string ApiKey,
    string ClientIp,
    string Endpoint)
{
    /// <summary>
    /// The connection an operation can run on, or <see langword="null"/>.
    /// </summary>
    /// <remarks>
    /// Null when the account name, the key or the client IP is absent or bare
    /// whitespace. Whether the account actually whitelists the IP is worked out
    /// by Namecheap.
    /// </remarks>
    public static NamecheapConnection? TryCreate(
        RegistrarConnection connection,
        string endpoint)
    {
        // All three must be present, or no connection is made. The endpoint is not checked here
        // and is taken as given.
        if (string.IsNullOrWhiteSpace(connection.AccountName)
            || string.IsNullOrWhiteSpace(connection.ApiKey)
            || string.IsNullOrWhiteSpace(connection.ClientIp))
        {
            return null;
        }

        // Surrounding whitespace is trimmed from the user, key and IP, so it never reaches a
        // request.
        return new NamecheapConnection(
            connection.AccountName.Trim(),
            connection.ApiKey.Trim(),
            connection.ClientIp.Trim(),
            endpoint);
    }

    /// <summary>
    /// This replaces the generated member list, so ToString, and any log that prints the record,
    /// shows *** for the user and the key. A property added to the record must be appended here by
    /// hand, or it will not print.
    /// </summary>
    private bool PrintMembers(StringBuilder builder)
    {
        builder.Append("ApiUser = ").Append("***");
        builder.Append(", ApiKey = ").Append("***");
        builder.Append(", ClientIp = ").Append(ClientIp);
        builder.Append(", Endpoint = ").Append(Endpoint);

        return true;
    }
}
