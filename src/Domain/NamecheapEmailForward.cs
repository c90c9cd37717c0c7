using System;

namespace Renrelia.Hostpanel.Plugins.Namecheap.Domain;

/// <summary>
///     One forwarding rule as Namecheap's <c>namecheap.domains.dns.getEmailForwarding</c> reports it.
/// </summary>
/// <remarks>
///     Namecheap gives only the local part of each source.
/// </remarks>
/// <param name="Mailbox">The local part of the address that receives mail.</param>
/// <param name="ForwardTo">Where mail for it is sent.</param>
public sealed record NamecheapEmailForward(string Mailbox, string ForwardTo)
{
    private const char AddressSeparator = '@';

    /// <summary>The local part of an address, or the whole of a source that carries none.</summary>
    /// <param name="source">An address such as <c>sales@example.com</c>, or a bare local part.</param>
    public static string MailboxOf(string source)
    {
        // A null source throws here.
        var trimmed = source.Trim();
        // The first '@' decides, so "a@b@c" gives "a".
        var separator = trimmed.IndexOf(AddressSeparator);

        return separator < 0 ? trimmed : trimmed[..separator];
    }

    /// <summary>Whether this rule receives mail for <paramref name="source" />.</summary>
    public bool IsFor(string source) => string.Equals(Mailbox, MailboxOf(source), StringComparison.OrdinalIgnoreCase);

    /// <summary>Whether mail for it is sent to <paramref name="destination" />.</summary>
    public bool SendsTo(string destination) =>
        string.Equals(ForwardTo, destination.Trim(), StringComparison.OrdinalIgnoreCase);
}
