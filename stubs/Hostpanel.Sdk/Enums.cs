// Stand-in for the hosting panel's plugin SDK: not the panel's code, only what the Namecheap plugin uses.
namespace Hostpanel.Sdk.Plugins.Enums;

/// <summary>Why a registrar refused a request.</summary>
public enum RegistrarRefusalReason
{
    NoAccess,
    NotFound,
    DomainUnavailable,
    TldNotSupported,
    ContactInvalid,
    NameserverInvalid,
    DnsRecordInvalid,
    Unsupported,
    UnsupportedRecord,
    MissingContactInfo,
    MissingNameservers,
    NotDelegated,
}

public enum RegistrarDnsRecordType
{
    A,
    Aaaa,
    Cname,
    Mx,
    Txt,
    Ns,
    Alias,
}

/// <summary>Why a name is or is not offered for registration.</summary>
public enum RegistrarAvailabilityReason
{
    Unavailable,
    Premium,
    TldNotSupported,
    ProviderError,
}

/// <summary>How a connection test ended.</summary>
public enum PanelConnectionOutcome
{
    Connected,
    MissingCredentials,
    MissingAccess,
    ConnectionFailed,
}
