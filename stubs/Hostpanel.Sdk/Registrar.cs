// Stand-in for the hosting panel's plugin SDK: not the panel's code, only what the Namecheap plugin uses.
using Hostpanel.Sdk.Plugins.Enums;

namespace Hostpanel.Sdk.Plugins.Registrar;

/// <summary>The registrar account the panel calls with.</summary>
public sealed record RegistrarConnection(string? AccountName, string? ApiKey, string? ClientIp, string? ApiUrl, bool TestMode);

/// <summary>A domain the panel holds, with the registrar's own reference when it has one.</summary>
public sealed record RegistrarDomain(string Name, string? RegistrarRef = null);

public sealed record RegistrarContact(
    string FirstName,
    string LastName,
    string? Organization,
    string Email,
    string Phone,
    string Address1,
    string? Address2,
    string City,
    string State,
    string PostalCode,
    string Country);

/// <summary>The contacts given for the other roles; a role left out falls back to the one given.</summary>
public sealed record RegistrarRoleContacts(RegistrarContact? Admin = null, RegistrarContact? Technical = null, RegistrarContact? Billing = null)
{
    public RegistrarContact AdminOr(RegistrarContact fallback) => Admin ?? fallback;

    public RegistrarContact TechnicalOr(RegistrarContact fallback) => Technical ?? fallback;

    public RegistrarContact BillingOr(RegistrarContact fallback) => Billing ?? fallback;
}

public sealed record RegistrarAvailability(bool Available)
{
    public RegistrarAvailabilityReason? Reason { get; init; }

    public RegistrarPremiumPrice? PremiumPrice { get; init; }
}

public sealed record RegistrarPremiumPrice(string Currency, decimal Registration, decimal? Renewal);

/// <summary>A TLD's prices, each keyed by the years of the period.</summary>
public sealed record RegistrarTldPricing(
    string Tld,
    string Currency,
    IReadOnlyDictionary<int, decimal> Register,
    IReadOnlyDictionary<int, decimal> Transfer,
    IReadOnlyDictionary<int, decimal> Renew);

public sealed record RegistrarBalance(string Currency, decimal Available);

public sealed record RegistrarWhois(string Registrar, string RegistrantName, DateTimeOffset CreatedAt, DateTimeOffset ExpiresAt);

public sealed record RegistrarDnsRecord(string? Id, RegistrarDnsRecordType Type, string Host, string Value, int Ttl, int? Priority = null);

public sealed record RegistrarListedDomain(RegistrarDomain Domain, DateTimeOffset? ExpiresAt);

/// <summary>One page of the account's domains; the cursor asks for the next, and is null on the last.</summary>
public sealed record RegistrarDomainPage(IReadOnlyList<RegistrarListedDomain> Domains, string? NextCursor);

public sealed record RegistrarEppCode(string Code);

public sealed record RegistrarEmailForwardingRule(string Source, string Destination);

public enum RegistrarOrderStatus
{
    Active,
    Pending,
    Failed,
    Expired,
}

/// <summary>Where a domain order stands at the registrar.</summary>
public sealed record RegistrarOrder(RegistrarOrderStatus Status, string RegistrarRef, DateTimeOffset? ExpiresAt);

public sealed record RegistrarPricingContext(RegistrarConnection Connection);

public sealed record RegistrarBalanceContext(RegistrarConnection Connection);

public sealed record RegistrarTestConnectionContext(RegistrarConnection Connection);

public sealed record RegistrarWhoisContext(RegistrarConnection Connection, string DomainName);

public sealed record RegistrarAvailabilityContext(RegistrarConnection Connection, string DomainName);

public sealed record RegistrarDomainContext(RegistrarConnection Connection, RegistrarDomain Domain);

public sealed record RegistrarDomainListContext(RegistrarConnection Connection, string? Cursor = null);

public sealed record RegistrarFlagContext(RegistrarConnection Connection, RegistrarDomain Domain, bool Enabled);

public sealed record RegistrarContactContext(RegistrarConnection Connection, RegistrarDomain Domain, RegistrarContact Contact)
{
    public RegistrarRoleContacts RoleContacts { get; init; } = new();

    public IReadOnlyDictionary<string, string> ExtendedAttributes { get; init; } = new Dictionary<string, string>();
}

public sealed record RegistrarNameserversContext(RegistrarConnection Connection, RegistrarDomain Domain, IReadOnlyList<string> Nameservers);

public sealed record RegistrarDnsRecordContext(RegistrarConnection Connection, RegistrarDomain Domain, RegistrarDnsRecord Record);

public sealed record RegistrarDnsRecordUpdateContext(
    RegistrarConnection Connection,
    RegistrarDomain Domain,
    RegistrarDnsRecord Current,
    RegistrarDnsRecord Updated);

public sealed record RegistrarDnsRecordRemovalContext(RegistrarConnection Connection, RegistrarDomain Domain, RegistrarDnsRecord Record);

public sealed record RegistrarEmailForwardingRuleContext(RegistrarConnection Connection, RegistrarDomain Domain, RegistrarEmailForwardingRule Rule);

public sealed record RegistrarEmailForwardingRemovalContext(RegistrarConnection Connection, RegistrarDomain Domain, string Source);

public sealed record RegistrarChildNameserverContext(
    RegistrarConnection Connection,
    RegistrarDomain Domain,
    string HostName,
    IReadOnlyList<string> IpAddresses);

public sealed record RegistrarChildNameserverRemovalContext(RegistrarConnection Connection, RegistrarDomain Domain, string HostName);

public sealed record RegistrarRegisterContext(
    RegistrarConnection Connection,
    string DomainName,
    int Years,
    bool WhoisPrivacy,
    IReadOnlyList<string> Nameservers,
    RegistrarContact Contact)
{
    public RegistrarRoleContacts RoleContacts { get; init; } = new();

    public IReadOnlyDictionary<string, string> ExtendedAttributes { get; init; } = new Dictionary<string, string>();
}

public sealed record RegistrarTransferContext(RegistrarConnection Connection, string DomainName, string EppCode, bool WhoisPrivacy);

public sealed record RegistrarRenewContext(RegistrarConnection Connection, RegistrarDomain Domain, int Years);
