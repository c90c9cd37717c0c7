/*
 * Names the XML result elements in Namecheap replies, each carrying one operation's outcome. It
 * also names the attributes on those elements that report whether the operation took effect. A
 * reply is checked by finding its result element and then reading its outcome attribute.
 */
namespace Renrelia.Hostpanel.Plugins.Namecheap.Infrastructure.Configuration;

// Result-element names.
internal static class NamecheapResults
{
    public const string Register = "DomainCreateResult";
    /// <summary>
    /// Registered, Transfer and Renew are the outcome attributes of the element just above each,
    /// e.g. DomainCreateResult Registered="true".
    /// </summary>
    public const string Registered = "Registered";
    public const string Transfer = "DomainTransferCreateResult";
    public const string Transferred = "Transfer";
    public const string Renew = "DomainRenewResult";
    public const string Renewed = "Renew";
    /// <summary>
    /// IsSuccess and Updated are outcome attribute names shared by several of the result elements
    /// that follow.
    /// </summary>
    public const string Success = "IsSuccess";
    public const string Updated = "Updated";
    public const string Lock = "DomainSetRegistrarLockResult";
    public const string PrivacyEnable = "WhoisguardEnableResult";
    public const string PrivacyDisable = "WhoisguardDisableResult";
    public const string Contact = "DomainSetContactResult";
    public const string CustomNameserver = "DomainDNSSetCustomResult";
    public const string DefaultNameserver = "DomainDNSSetDefaultResult";
    public const string Hosts = "DomainDNSSetHostsResult";
    public const string Forwarding = "DomainEmailForwardingResult";
    public const string Reactivate = "DomainReactivateResult";
    public const string NsCreate = "DomainNSCreateResult";
    public const string NsDelete = "DomainNSDeleteResult";
    public const string NsUpdate = "DomainNSUpdateResult";

    // Nameserver info result.
    public const string NsInfo = "DomainNSInfoResult";

    // Account balances result.
    public const string Balances = "UserGetBalancesResult";
}
