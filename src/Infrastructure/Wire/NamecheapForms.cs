using System.Globalization;
using Renrelia.Hostpanel.Plugins.Namecheap.Domain;
using Renrelia.Hostpanel.Plugins.Namecheap.Domain.Enums;
using Renrelia.Hostpanel.Plugins.Namecheap.Infrastructure.Configuration;

namespace Renrelia.Hostpanel.Plugins.Namecheap.Infrastructure.Wire;

/// <summary>
/// One operation's worth of fields.
/// </summary>
/// <remarks>
/// The client carries the message, this carries the meaning: which names an
/// operation wants and how its flags are spelled. The command and the
/// credentials are not among them.
///
/// Which list a transfer is looked up in is a NamecheapTransferStatus, and the
/// mapping from there to its wire name is a switch over it
/// (<see cref="ListTypeOf"/>). It throwing on a member that is not there is the
/// design: a kind with no list of its own is not sent under another one's.
/// </remarks>
internal static class NamecheapForms
{
    /// <summary><c>DomainName</c>, the full name.</summary>
    public static Dictionary<string, string> Domain(NamecheapDomainName domain)
        => new Dictionary<string, string>(StringComparer.Ordinal)
        {
            [NamecheapFields.DomainName] = domain.Full,
        };

    /// <summary>The SLD/TLD pair, which is what the dns and nameserver commands want instead.</summary>
    public static Dictionary<string, string> Split(NamecheapDomainName domain)
        => new Dictionary<string, string>(StringComparer.Ordinal)
        {
            [NamecheapFields.Sld] = domain.Label,
            [NamecheapFields.Tld] = domain.Tld,
        };

    /// <summary><c>DomainList</c> — the check wants it in the form list.</summary>
    public static Dictionary<string, string> Check(NamecheapDomainName domain)
        => new Dictionary<string, string>(StringComparer.Ordinal)
        {
            [NamecheapFields.DomainList] = domain.Full,
        };

    /// <summary>Domain getList, with its only filter a substring of the name asked for.</summary>
    public static Dictionary<string, string> List(string? searchTerm, int page, int pageSize)
    {
        // Page and page size are not checked here. Zero or negative values go to the command as
        // they are, formatted in the invariant culture whatever the thread's culture is.
        var fields = new Dictionary<string, string>(StringComparer.Ordinal)
        {
            [NamecheapFields.Page] = page.ToString(CultureInfo.InvariantCulture),
            [NamecheapFields.PageSize] = pageSize.ToString(CultureInfo.InvariantCulture),
        };

        // Empty and absent are the same thing to the command.
        if (!string.IsNullOrEmpty(searchTerm))
        {
            fields[NamecheapFields.SearchTerm] = searchTerm;
        }

        return fields;
    }

    /// <summary>getList as a transfer side would read it — one name, and which list.</summary>
    public static Dictionary<string, string> TransferList(
        NamecheapDomainName domain,
        int page,
        NamecheapTransferStatus status)
    {
        // The page size is fixed at 100 for this lookup, and the full name becomes the search
        // term.
        var fields = List(domain.Full, page, NamecheapPaging.ListPageSize);

        // This throws before any request is made when the status has no list of its own.
        fields[NamecheapFields.ListType] = ListTypeOf(status);

        return fields;
    }

    /// <summary>Domain getList, first page of ten — which is all the count is read from.</summary>
    public static Dictionary<string, string> Count()
        => new Dictionary<string, string>(StringComparer.Ordinal)
        {
            [NamecheapFields.Page] = NamecheapPaging.FirstPage.ToString(CultureInfo.InvariantCulture),
            [NamecheapFields.PageSize] = NamecheapPaging.CountPageSize.ToString(CultureInfo.InvariantCulture),
        };

    /// <summary><c>Domains.Create</c>.</summary>
    public static Dictionary<string, string> Register(
        NamecheapDomainName domain,
        int years,
        bool whoisPrivacy,
        IReadOnlyList<string> nameservers,
        NamecheapContactSet contacts)
    {
        var fields = Domain(domain);
        fields[NamecheapFields.Years] = years.ToString(CultureInfo.InvariantCulture);

        // Both spellings: adding the privacy service and turning it on are two
        // separate fields on the wire.
        fields[NamecheapFields.AddFreeWhoisguard] = YesNo(whoisPrivacy);
        fields[NamecheapFields.WgEnabled] = YesNo(whoisPrivacy);

        // Omitted rather than empty when there are none.
        if (nameservers.Count > 0)
        {
            // Joined in the order given, with no spaces, e.g. two servers become
            // "ns1.example.com,ns2.example.com".
            fields[NamecheapFields.Nameservers] = string.Join(NamecheapFields.NameserverSeparator, nameservers);
        }

        NamecheapContactForm.Add(fields, contacts);

        return fields;
    }

    /// <summary><c>domains.transfer.create</c>, for one year.</summary>
    public static Dictionary<string, string> Transfer(
        NamecheapDomainName domain,
        string eppCode,
        bool whoisPrivacy)
    {
        var fields = Domain(domain);
        // A transfer always asks for exactly one year, since this method takes no year count.
        fields[NamecheapFields.Years] = NamecheapLimits.TransferYears.ToString(CultureInfo.InvariantCulture);
        // The code always goes through ToWire, so one with any symbol in it arrives as "base64:"
        // plus its encoded form.
        fields[NamecheapFields.EppCode] = NamecheapEppCode.ToWire(eppCode);
        fields[NamecheapFields.AddFreeWhoisguard] = YesNo(whoisPrivacy);
        fields[NamecheapFields.WgEnable] = YesNo(whoisPrivacy);

        return fields;
    }

    /// <summary><c>Domains.Renew</c> — the name and the number of years.</summary>
    public static Dictionary<string, string> Renew(NamecheapDomainName domain, int years)
    {
        var fields = Domain(domain);
        fields[NamecheapFields.Years] = years.ToString(CultureInfo.InvariantCulture);

        return fields;
    }

    /// <summary><c>domains.setRegistrarLock</c> — the wire says LOCK/UNLOCK, not yes/no.</summary>
    public static Dictionary<string, string> RegistrarLock(
        NamecheapDomainName domain,
        bool locked)
    {
        var fields = Domain(domain);
        fields[NamecheapFields.LockAction] = locked ? NamecheapFields.Lock : NamecheapFields.Unlock;

        return fields;
    }

    /// <summary><c>whoisguard.enable</c> — disabling it wants nothing but the id.</summary>
    public static Dictionary<string, string> Privacy(
        string privacyId,
        bool enabled,
        string? forwardToEmail)
    {
        var fields = new Dictionary<string, string>(StringComparer.Ordinal)
        {
            [NamecheapFields.WhoisguardId] = privacyId,
        };

        if (enabled)
        {
            // When privacy is enabled with no address, the field is still sent, as an empty value,
            // rather than left out.
            fields[NamecheapFields.ForwardedToEmail] = forwardToEmail ?? string.Empty;
        }

        return fields;
    }

    /// <summary><c>domains.setContacts</c> — the name and the contact set.</summary>
    public static Dictionary<string, string> Contact(
        NamecheapDomainName domain,
        NamecheapContactSet contacts)
    {
        var fields = Domain(domain);
        NamecheapContactForm.Add(fields, contacts);

        return fields;
    }

    /// <summary><c>domains.dns.setCustom</c> — the full set, in the order it arrives.</summary>
    public static Dictionary<string, string> Nameservers(
        NamecheapDomainName domain,
        IReadOnlyList<string> nameservers)
    {
        var fields = Split(domain);
        // Unlike Register, an empty list is not omitted here: it sends Nameservers with an empty
        // value.
        fields[NamecheapFields.Nameservers] = string.Join(NamecheapFields.NameserverSeparator, nameservers);

        return fields;
    }

    /// <summary><c>domains.dns.setHosts</c> — numbered from 1 rather than 0, since the first is HostName1.</summary>
    public static Dictionary<string, string> Hosts(
        NamecheapDomainName domain,
        NamecheapDnsZone zone)
    {
        var fields = Split(domain);

        // Sent only when the zone names one.
        if (zone.EmailType is { } emailType)
        {
            fields[NamecheapFields.EmailType] = emailType;
        }

        // Each host adds four fields, or five for an MX that has a preference. The third host, for
        // example, fills HostName3, RecordType3, Address3 and TTL3. An empty zone sends only SLD,
        // TLD and any EmailType.
        for (var index = 0; index < zone.Hosts.Count; index++)
        {
            var host = zone.Hosts[index];

            fields[Numbered(NamecheapFields.HostNamePrefix, index)] = host.Name;
            fields[Numbered(NamecheapFields.RecordTypePrefix, index)] = host.Type;
            fields[Numbered(NamecheapFields.AddressPrefix, index)] = host.Address;
            fields[Numbered(NamecheapFields.TtlPrefix, index)] = host.Ttl.ToString(CultureInfo.InvariantCulture);

            // Only ever sent for MX records that carry a preference.
            if (host.IsMx && host.MxPref is { } preference)
            {
                fields[Numbered(NamecheapFields.MxPrefPrefix, index)] = preference.ToString(CultureInfo.InvariantCulture);
            }
        }

        return fields;
    }

    /// <summary>
    /// <c>domains.dns.setEmailForwarding</c>, numbered from 1 like the host records.
    /// </summary>
    public static Dictionary<string, string> EmailForwards(
        NamecheapDomainName domain,
        IReadOnlyList<NamecheapEmailForward> forwards)
    {
        // Unlike the host records, this command takes DomainName rather than the SLD/TLD pair.
        var fields = Domain(domain);

        // Two fields per forward, so the first pair is MailBox1 and ForwardTo1. An empty list
        // sends the name alone.
        for (var index = 0; index < forwards.Count; index++)
        {
            fields[Numbered(NamecheapFields.MailBoxPrefix, index)] = forwards[index].Mailbox;
            fields[Numbered(NamecheapFields.ForwardToPrefix, index)] = forwards[index].ForwardTo;
        }

        return fields;
    }

    /// <summary><c>users.getPricing</c> for domains.</summary>
    public static Dictionary<string, string> Pricing()
        => new Dictionary<string, string>(StringComparer.Ordinal)
        {
            [NamecheapFields.ProductType] = NamecheapFields.DomainProduct,
        };

    private static string YesNo(bool on)
        => on ? NamecheapFields.Yes : NamecheapFields.No;

    /// <summary>
    /// Index 0 becomes suffix 1, e.g. Numbered("TTL", 0) gives "TTL1", and index 9 gives "TTL10".
    /// </summary>
    private static string Numbered(string prefix, int index)
        => prefix + (index + 1).ToString(CultureInfo.InvariantCulture);

    /// <summary><c>ListType</c> for the given side of the book.</summary>
    /// <remarks>Throws on a kind with no wire name, which is the point: a new member is not to be sent under the old one's list.</remarks>
    private static string ListTypeOf(NamecheapTransferStatus status)
        => status switch
        {
            NamecheapTransferStatus.InProgress => NamecheapFields.ListInProgress,
            NamecheapTransferStatus.Cancelled => NamecheapFields.ListCancelled,
            _ => throw new ArgumentOutOfRangeException(nameof(status), status, "Not a kind of transfer list."),
        };

    /// <summary>Reactivation — nothing but the name.</summary>
    public static Dictionary<string, string> Reactivate(NamecheapDomainName domain)
        => Domain(domain);

    /// <summary>A child nameserver under the domain, by its hostname.</summary>
    public static Dictionary<string, string> ChildNameserver(
        NamecheapDomainName domain,
        string hostName)
    {
        // Child nameserver commands use the SLD/TLD pair, not DomainName.
        var fields = Split(domain);
        fields[NamecheapFields.Nameserver] = hostName;

        return fields;
    }

    /// <summary>Creating a child nameserver with its address.</summary>
    public static Dictionary<string, string> ChildNameserverCreate(
        NamecheapDomainName domain,
        string hostName,
        string address)
    {
        var fields = ChildNameserver(domain, hostName);
        fields[NamecheapFields.Ip] = address;

        return fields;
    }

    /// <summary>Moving a child nameserver from its old address to a new one.</summary>
    public static Dictionary<string, string> ChildNameserverUpdate(
        NamecheapDomainName domain,
        string hostName,
        string oldAddress,
        string address)
    {
        // Update builds on Create, so it carries SLD, TLD, Nameserver and the new address as IP,
        // with the previous one added as OldIP.
        var fields = ChildNameserverCreate(domain, hostName, address);
        fields[NamecheapFields.OldIp] = oldAddress;

        return fields;
    }
}
