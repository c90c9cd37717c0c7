using System;

namespace Renrelia.Hostpanel.Plugins.Namecheap.Domain;

/// <summary>
///     A domain to synchronise, as Namecheap's listing describes it.
/// </summary>
/// <param name="Name">The full name of the domain.</param>
/// <param name="ExpiresAt">When the registration expires, in UTC.</param>
/// <param name="IsLocked">Whether the domain is registrar-locked.</param>
/// <param name="IsOurDns">Whether the domain uses Namecheap's own DNS servers.</param>
/// <param name="IsExpired">Whether the registration has expired yet.</param>
public sealed record NamecheapDomainSummary(
    string Name,
    DateTimeOffset? ExpiresAt,
    bool IsLocked,
    bool IsOurDns,
    bool IsExpired = false);
