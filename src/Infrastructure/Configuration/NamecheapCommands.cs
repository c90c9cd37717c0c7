/*
 * Lists the wire command names of each Namecheap operation in dotted namespace.group.method form.
 * The entries cover domain check, listing, info, registration, transfer, renewal, lock, contacts,
 * DNS and email forwarding, WhoisGuard privacy, pricing, reactivation, balances and child
 * nameservers. The transfer, dns and ns commands sit one level deeper than the other domain
 * commands, so their strings have an extra segment.
 */
namespace Renrelia.Hostpanel.Plugins.Namecheap.Infrastructure.Configuration;

// Wire command strings.
internal static class NamecheapCommands
{
    public const string Check = "namecheap.domains.check";
    public const string GetList = "namecheap.domains.getList";
    public const string GetInfo = "namecheap.domains.getInfo";
    public const string Create = "namecheap.domains.create";
    public const string TransferCreate = "namecheap.domains.transfer.create";
    /// <summary>
    /// Lists transfers rather than looking one up, so matching a single domain happens on the
    /// returned list.
    /// </summary>
    public const string TransferGetList = "namecheap.domains.transfer.getList";
    public const string Renew = "namecheap.domains.renew";
    public const string SetRegistrarLock = "namecheap.domains.setRegistrarLock";
    public const string GetContacts = "namecheap.domains.getContacts";
    public const string SetContacts = "namecheap.domains.setContacts";
    public const string DnsGetList = "namecheap.domains.dns.getList";
    public const string DnsSetCustom = "namecheap.domains.dns.setCustom";
    /// <summary>
    /// Needs no nameserver list, whereas DnsSetCustom is sent with one.
    /// </summary>
    public const string DnsSetDefault = "namecheap.domains.dns.setDefault";
    public const string DnsGetHosts = "namecheap.domains.dns.getHosts";
    public const string DnsSetHosts = "namecheap.domains.dns.setHosts";
    public const string DnsGetEmailForwarding = "namecheap.domains.dns.getEmailForwarding";
    public const string DnsSetEmailForwarding = "namecheap.domains.dns.setEmailForwarding";
    /// <summary>
    /// Privacy has separate enable and disable commands, so a caller holding a bool has to choose
    /// one of these two strings.
    /// </summary>
    public const string PrivacyEnable = "namecheap.whoisguard.enable";
    public const string PrivacyDisable = "namecheap.whoisguard.disable";
    public const string GetPricing = "namecheap.users.getPricing";
    public const string Reactivate = "namecheap.domains.reactivate";
    public const string GetBalances = "namecheap.users.getBalances";
    /// <summary>
    /// The ns commands manage child nameserver hosts registered under a domain, not the domain's
    /// own delegation.
    /// </summary>
    public const string NsCreate = "namecheap.domains.ns.create";
    public const string NsDelete = "namecheap.domains.ns.delete";
    public const string NsGetInfo = "namecheap.domains.ns.getInfo";
    public const string NsUpdate = "namecheap.domains.ns.update";
}
