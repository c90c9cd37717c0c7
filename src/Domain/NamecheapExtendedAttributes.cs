using System.Collections.Generic;

namespace Renrelia.Hostpanel.Plugins.Namecheap.Domain;

/// <summary>
///     Namecheap's rules about the extended attributes fields answers with.
/// </summary>
/// <remarks>
///     Some TLDs require extended attributes when they are registered or renewed. Where a TLD needs
///     them, they must carry a valid value rather than a default one.
/// </remarks>
public static class NamecheapExtendedAttributes
{
    /// <summary>Whether the account can register and renew, from known data alone.</summary>
    /// <remarks>
    ///     Where a TLD needs these fields, what to send is account-specific, so the provider refuses
    ///     rather than sending one that won't do.
    /// </remarks>
    /// <param name="attributes">The fields without a simple name.</param>
    public static bool AreSendable(IReadOnlyDictionary<string, string> attributes) => attributes.Count == 0;
}
