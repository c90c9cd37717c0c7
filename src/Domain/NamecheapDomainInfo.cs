/*
 * Creation and expiry times, either possibly null, plus the privacy state and an optional privacy
 * Id.
 */
using Renrelia.Hostpanel.Plugins.Namecheap.Domain.Enums;

namespace Renrelia.Hostpanel.Plugins.Namecheap.Domain;

public sealed record NamecheapDomainInfo(
    DateTimeOffset? CreatedAt,
    DateTimeOffset? ExpiresAt,
    NamecheapPrivacy Privacy,
    string? PrivacyId
);
