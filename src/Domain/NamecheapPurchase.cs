using System;

namespace Renrelia.Hostpanel.Plugins.Namecheap.Domain;

/// <summary>
///     The state Namecheap reports for a domain it has been asked to obtain.
/// </summary>
/// <param name="ExpiresAt">
///     When the registration expires, or <see langword="null" /> when it is not yet known.
/// </param>
public sealed record NamecheapPurchase(DateTimeOffset? ExpiresAt);
