using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Renrelia.Hostpanel.Plugins.Namecheap.Domain;
using Renrelia.Hostpanel.Plugins.Namecheap.Infrastructure.Configuration;

namespace Renrelia.Hostpanel.Plugins.Namecheap.Infrastructure.Xml;

/// <summary>Reads the DNS answers — the name servers a domain delegates, the zone Namecheap publishes for it and its mail forwarding rules — out of their XML documents.</summary>
internal static class NamecheapDnsReader {
    private const string NameserverResult = "DomainDNSGetListResult";
    private const string NameserverEntry = "Nameserver";
    private const string HostsResult = "DomainDNSGetHostsResult";
    private const string HostEntry = "host";
    private const string ForwardingResult = "DomainEmailForwardingResult";
    private const string ForwardEntry = "Forward";

    /// <summary>Reads the name servers out of a delegation answer, as they were written.</summary>
    public static IReadOnlyList<string> ReadNameservers(XElement response, string command) {
        // A missing result element throws. A result with no entries gives an empty list.
        XElement result = NamecheapXml.Child(response, NameserverResult) ?? throw new NamecheapUnexpectedReplyException(command);
        // Empty entries are dropped. Order and duplicates are kept as the answer wrote them.
        return NamecheapXml.Children(result, NameserverEntry).Select(entry => NamecheapXml.Text(entry)).Where(text => text.Length > 0).ToList();
    }

    /// <summary>Reads the whole zone out of a zone answer: the records, whether Namecheap serves it, and its email type.</summary>
    public static NamecheapDnsZone ReadHosts(XElement response, string command) {
        XElement? result = NamecheapXml.Child(response, HostsResult);
        // A missing result element throws, while a result with no host entries gives an empty
        // zone.
        if (result is null) {
            throw new NamecheapUnexpectedReplyException(command);
        }

        // A record without a time to live is not an answer the zone can be read from.
        var hosts = NamecheapXml.Children(result, HostEntry).Select(entry => new NamecheapDnsHost(
            NamecheapXml.Attr(entry, NamecheapAttributes.HostId),
            NamecheapXml.Attr(entry, NamecheapAttributes.Name) ?? string.Empty,
            NamecheapXml.Attr(entry, NamecheapAttributes.Type) ?? string.Empty,
            NamecheapXml.Attr(entry, NamecheapAttributes.Address) ?? string.Empty,
            NamecheapXml.ToInt(NamecheapXml.Attr(entry, NamecheapAttributes.Ttl)) ?? throw new NamecheapUnexpectedReplyException(command),
            NamecheapXml.ToInt(NamecheapXml.Attr(entry, NamecheapAttributes.MxPref)))).ToList();

        // An email type that is empty or only whitespace is read as none.
        var emailType = NamecheapXml.Attr(result, "EmailType")?.Trim();
        // Records keep answer order. A missing Name, Type or Address becomes empty, HostId may be
        // null, and MXPref is null when absent.
        return new NamecheapDnsZone(
            NamecheapXml.IsTrue(NamecheapXml.Attr(result, NamecheapAttributes.IsUsingOurDns)),
            string.IsNullOrEmpty(emailType) ? null : emailType,
            hosts);
    }

    /// <summary>Reads the forwarding rules out of a forwarding answer, dropping an entry that names no mailbox or no destination.</summary>
    public static IReadOnlyList<NamecheapEmailForward> ReadForwards(XElement response, string command) {
        XElement? result = NamecheapXml.Child(response, ForwardingResult);
        if (result is null) {
            throw new NamecheapUnexpectedReplyException(command);
        }

        // The mailbox is the lower-case "mailbox" attribute; the destination is a "ForwardTo"
        // attribute where there is one, else the entry's text, which is how Namecheap writes it.
        // Both are trimmed before the empty check, so a whitespace-only value drops the entry.
        return NamecheapXml.Children(result, ForwardEntry)
            .Select(entry => new NamecheapEmailForward(
                NamecheapXml.Attr(entry, NamecheapAttributes.Mailbox)?.Trim() ?? string.Empty,
                NamecheapXml.Attr(entry, NamecheapAttributes.ForwardTo)?.Trim() ?? NamecheapXml.Text(entry)))
            .Where(rule => rule.Mailbox.Length > 0 && rule.ForwardTo.Length > 0)
            .ToList();
    }
}
