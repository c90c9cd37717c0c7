using System.Xml.Linq;
using Renrelia.Hostpanel.Plugins.Namecheap.Domain;
using Renrelia.Hostpanel.Plugins.Namecheap.Infrastructure.Configuration;

namespace Renrelia.Hostpanel.Plugins.Namecheap.Infrastructure.Xml;

/// <summary>
/// Reads the addresses out of a nameserver.getInfo reply body: the IP attribute
/// of the result element plus every IP element below it, at any depth.
/// </summary>
internal static class NamecheapNameserverReader
{
    /// <summary>
    /// The IP attribute comes first, then IP elements in document order; duplicates between them
    /// are kept.
    /// </summary>
    public static NamecheapChildNameserver ReadInfo(XElement response, string hostName, string command)
    {
        var result = response.Child(NamecheapResults.NsInfo)
            ?? throw new NamecheapUnexpectedReplyException(command);
        var addresses = new List<string>();
        var attribute = result.Attr(NamecheapAttributes.Ip);
        if (attribute is not null && attribute.Length > 0)
        {
            addresses.Add(attribute.Trim());
        }
        // Descendants rather than Elements, so IP elements nested at any depth are collected.
        addresses.AddRange(result.Descendants()
            .Where(element => string.Equals(element.Name.LocalName, "IP", StringComparison.OrdinalIgnoreCase))
            .Select(element => element.Value.Trim())
            .Where(text => text.Length > 0));
        return new NamecheapChildNameserver(hostName, addresses);
    }
}
