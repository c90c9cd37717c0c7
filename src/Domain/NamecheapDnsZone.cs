/*
 * A zone's hosts and email mode. Edited replaces the hosts and sets EmailType to MX only when
 * addsMx is true.
 */
namespace Renrelia.Hostpanel.Plugins.Namecheap.Domain;

public sealed record NamecheapDnsZone(
    bool IsUsingOurDns,
    string EmailType,
    IReadOnlyList<NamecheapDnsHost> Hosts
)
{
    public const string MxMode = "MX";

    public NamecheapDnsZone Edited(IReadOnlyList<NamecheapDnsHost> hosts, bool addsMx) =>
        this with { Hosts = hosts, EmailType = addsMx ? MxMode : EmailType };
}
