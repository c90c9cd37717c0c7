/*
 * Holds the XML attribute names read from Namecheap replies. They are grouped by what carries
 * them: domain check and listing results, DNS host records, email forwards, pricing products and
 * balances. XML attribute names are case-sensitive, so each value has to match the reply exactly
 * as written.
 */
namespace Renrelia.Hostpanel.Plugins.Namecheap.Infrastructure.Configuration;

// Per-element XML attribute names.
internal static class NamecheapAttributes
{
    public const string Name = "Name";
    public const string Domain = "Domain";
    public const string DomainName = "DomainName";
    public const string Available = "Available";
    public const string ErrorNo = "ErrorNo";
    public const string IsPremiumName = "IsPremiumName";
    public const string Expires = "Expires";
    public const string IsLocked = "IsLocked";
    /// <summary>
    /// IsOurDNS and IsUsingOurDNS are two separate attributes, and both keep the upper-case DNS
    /// suffix on the wire.
    /// </summary>
    public const string IsOurDns = "IsOurDNS";
    public const string IsUsingOurDns = "IsUsingOurDNS";
    public const string Enabled = "Enabled";
    public const string HostId = "HostId";
    public const string Type = "Type";
    public const string Address = "Address";
    public const string Ttl = "TTL";
    public const string MxPref = "MXPref";

    // Email-forwarding attributes.
    public const string Mailbox = "mailbox";
    /// <summary>
    /// Mailbox, just above, is all lower-case while ForwardTo is capitalised, because each follows
    /// its own spelling in the reply.
    /// </summary>
    public const string ForwardTo = "ForwardTo";

    // users.getPricing product attributes.
    public const string Duration = "Duration";
    public const string DurationType = "DurationType";
    public const string Price = "Price";
    public const string AdditionalCost = "AdditionalCost";
    public const string Currency = "Currency";
    public const string IsExpired = "IsExpired";
    public const string PremiumRegistrationPrice = "PremiumRegistrationPrice";
    public const string PremiumRenewalPrice = "PremiumRenewalPrice";
    /// <summary>
    /// Read from pricing replies; NamecheapFields has a request field with the same value, kept
    /// separately.
    /// </summary>
    public const string Ip = "IP";

    // users.getBalances balance attributes.
    public const string AvailableBalance = "AvailableBalance";
}
