/*
 * Declares the four calls that read, add, change and remove a child nameserver host under a
 * domain. Each call is keyed by the domain and the host name and uses an already resolved
 * NamecheapConnection.
 */
using Renrelia.Hostpanel.Plugins.Namecheap.Domain;

namespace Renrelia.Hostpanel.Plugins.Namecheap.Application.Interfaces;

public interface INamecheapNameserverApi
{
    Task<NamecheapReply<NamecheapChildNameserver>> GetAsync(NamecheapConnection connection, NamecheapDomainName domain, string hostName, CancellationToken ct);
    Task<NamecheapReply> CreateAsync(NamecheapConnection connection, NamecheapDomainName domain, string hostName, string address, CancellationToken ct);
    /// <summary>
    /// Takes both the old and the new address, so the change names the address it replaces.
    /// </summary>
    Task<NamecheapReply> UpdateAsync(NamecheapConnection connection, NamecheapDomainName domain, string hostName, string oldAddress, string address, CancellationToken ct);
    Task<NamecheapReply> DeleteAsync(NamecheapConnection connection, NamecheapDomainName domain, string hostName, CancellationToken ct);
}
