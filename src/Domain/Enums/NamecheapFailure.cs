/*
 * Kinds of api failure, numbered from 1 so that default 0 matches none of them.
 */
namespace Renrelia.Hostpanel.Plugins.Namecheap.Domain.Enums;

public enum NamecheapFailure
{
    NotFound = 1,
    DomainUnavailable = 2,
    TldNotSupported = 3,
    ContactInvalid = 4,
    NameserverInvalid = 5,
    DnsRecordInvalid = 6,
    AccessDenied = 7
}
