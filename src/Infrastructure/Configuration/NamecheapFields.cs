/*
 * Collects the request field names, fixed literal values and contact-role prefixes used to build
 * Namecheap api requests. The entries fall into five groups: credential keys, plain wire fields,
 * indexed prefixes for DNS hosts and email forwards, literal values, and contact fields. The
 * indexed entries and the contact entries are fragments, completed by appending a record number or
 * by prefixing a role, rather than whole field names.
 */
namespace Renrelia.Hostpanel.Plugins.Namecheap.Infrastructure.Configuration;

// Field / attribute keys, api literal values and contact-role prefixes.
internal static class NamecheapFields
{
    // Credential field keys.
    public const string ApiUser = "ApiUser";
    public const string ApiKey = "ApiKey";
    public const string UserName = "UserName";
    public const string ClientIp = "ClientIp";

    // Wire field names.
    public const string Command = "Command";
    public const string DomainName = "DomainName";
    public const string DomainList = "DomainList";
    /// <summary>
    /// SLD and TLD split a name, e.g. example.com gives SLD example and TLD com.
    /// </summary>
    public const string Sld = "SLD";
    public const string Tld = "TLD";
    public const string Years = "Years";
    public const string AddFreeWhoisguard = "AddFreeWhoisguard";
    public const string WgEnabled = "WGEnabled";
    /// <summary>
    /// WGenable differs from WGEnabled above in both spelling and case; the two are distinct wire
    /// names.
    /// </summary>
    public const string WgEnable = "WGenable";
    /// <summary>
    /// The list travels as one value joined by NameserverSeparator, e.g.
    /// ns1.example.com,ns2.example.com.
    /// </summary>
    public const string Nameservers = "Nameservers";
    public const string EppCode = "EPPCode";
    public const string LockAction = "LockAction";
    public const string WhoisguardId = "WhoisguardID";
    public const string ForwardedToEmail = "ForwardedToEmail";
    public const string SearchTerm = "SearchTerm";
    public const string PageSize = "PageSize";
    public const string Page = "Page";
    public const string ListType = "ListType";
    public const string ProductType = "ProductType";

    // Child-nameserver fields.
    public const string Nameserver = "Nameserver";
    public const string Ip = "IP";
    public const string OldIp = "OldIP";

    // Indexed DNS-zone fields.
    public const string HostNamePrefix = "HostName";
    /// <summary>
    /// Each prefix gets a record number appended, so the first host is sent as HostName1,
    /// RecordType1, Address1, TTL1 and MXPref1.
    /// </summary>
    public const string RecordTypePrefix = "RecordType";
    public const string AddressPrefix = "Address";
    public const string TtlPrefix = "TTL";
    public const string MxPrefPrefix = "MXPref";

    // Indexed email-forwarding fields.
    public const string MailBoxPrefix = "MailBox";
    /// <summary>
    /// Forwards follow the same scheme, so MailBox1 and ForwardTo1 form one pair.
    /// </summary>
    public const string ForwardToPrefix = "ForwardTo";

    // Api literal field values.
    public const string Yes = "yes";
    /// <summary>
    /// Flags go on the wire as these lower-case words, not as true or false.
    /// </summary>
    public const string No = "no";
    /// <summary>
    /// LOCK and UNLOCK are the only values sent in LockAction.
    /// </summary>
    public const string Lock = "LOCK";
    public const string Unlock = "UNLOCK";
    /// <summary>
    /// These are the two ListType values for transfer listing.
    /// </summary>
    public const string ListInProgress = "INPROGRESS";
    public const string ListCancelled = "CANCELLED";
    /// <summary>
    /// ProductType value that limits pricing requests to domains.
    /// </summary>
    public const string DomainProduct = "DOMAIN";

    // Registrant-contact wire fields.
    public const string ContactFirstName = "FirstName";
    public const string ContactLastName = "LastName";
    public const string ContactOrganization = "OrganizationName";
    public const string ContactEmail = "EmailAddress";
    public const string ContactPhone = "Phone";
    public const string ContactAddress1 = "Address1";
    public const string ContactAddress2 = "Address2";
    public const string ContactCity = "City";
    public const string ContactState = "StateProvince";
    public const string ContactPostalCode = "PostalCode";
    public const string ContactCountry = "Country";

    // Mail-forwarding configuration field.
    public const string EmailType = "EmailType";

    // Nameserver list separator.
    public const string NameserverSeparator = ",";

    // EPP-code base64 value prefix.
    public const string Base64Prefix = "base64:";

    // Contact-role prefixes.
    public const string RegistrantRole = "Registrant";
    public const string TechRole = "Tech";
    public const string AdminRole = "Admin";
    /// <summary>
    /// The billing role's prefix is AuxBilling, not Billing, so its fields read AuxBillingFirstName
    /// and so on.
    /// </summary>
    public const string BillingRole = "AuxBilling";
}
