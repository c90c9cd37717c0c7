/*
 * Declares the registrar operations the plugin performs against the Namecheap api: availability
 * checks, domain lookup and paged listing, registration, transfer, renewal and reactivation, lock
 * and privacy, contacts, nameservers, DNS host records, email forwards, pricing, account summary
 * and balance. Resolve turns a host RegistrarConnection into the NamecheapConnection that every
 * other member takes as its first argument, so it has to be called before anything else. Every
 * other call is asynchronous and cancellable. Each one wraps its outcome in a NamecheapReply,
 * which is typed when data comes back and untyped when the call only reports success or failure.
 */
using Renrelia.Hostpanel.Plugins.Namecheap.Domain;
using Renrelia.Hostpanel.Plugins.Namecheap.Domain.Enums;
using Hostpanel.Sdk.Plugins.Registrar;

namespace Renrelia.Hostpanel.Plugins.Namecheap.Application.Interfaces;

public interface INamecheapApi
{
    /// <summary>
    /// This is the only synchronous member and the only one without a reply wrapper, so it reports
    /// no api failure.
    /// </summary>
    NamecheapConnection Resolve(RegistrarConnection connection);
    Task<NamecheapReply<RegistrarAvailability>> CheckAvailabilityAsync(
        NamecheapConnection connection, NamecheapDomainName domain, CancellationToken ct);
    /// <summary>
    /// Each call returns one NamecheapDomainPage for the given page number, so reading every domain
    /// takes one call per page.
    /// </summary>
    Task<NamecheapReply<NamecheapDomainPage>> ListDomainsPageAsync(NamecheapConnection connection, string searchTerm, int page, CancellationToken ct);
    Task<NamecheapReply<NamecheapDomainSummary>> FindDomainAsync(
        NamecheapConnection connection, NamecheapDomainName domain, CancellationToken ct);
    /// <summary>
    /// Returns a plain string rather than a summary type, and the status argument picks which
    /// transfer list is searched.
    /// </summary>
    Task<NamecheapReply<string>> FindTransferAsync(
        NamecheapConnection connection, NamecheapDomainName domain, NamecheapTransferStatus status,
        CancellationToken ct);
    Task<NamecheapReply<NamecheapDomainInfo>> GetDomainInfoAsync(
        NamecheapConnection connection, NamecheapDomainName domain, CancellationToken ct);
    /// <summary>
    /// Registration takes the nameserver list and the full contact set up front, while
    /// TransferDomainAsync takes only the transfer code and the privacy flag.
    /// </summary>
    Task<NamecheapReply<NamecheapPurchase>> RegisterDomainAsync(
        NamecheapConnection connection, NamecheapDomainName domain, int years, bool whoisPrivacy,
        IReadOnlyList<string> nameservers, NamecheapContactSet contacts, CancellationToken ct);
    Task<NamecheapReply<NamecheapPurchase>> TransferDomainAsync(
        NamecheapConnection connection, NamecheapDomainName domain, string eppCode, bool whoisPrivacy,
        CancellationToken ct);
    Task<NamecheapReply<NamecheapPurchase>> RenewDomainAsync(
        NamecheapConnection connection, NamecheapDomainName domain, int years, CancellationToken ct);
    Task<NamecheapReply> SetRegistrarLockAsync(
        NamecheapConnection connection, NamecheapDomainName domain, bool locked, CancellationToken ct);
    /// <summary>
    /// Privacy is addressed by privacyId, not by domain, and the call takes the forwarding email
    /// together with the enable flag.
    /// </summary>
    Task<NamecheapReply> SetPrivacyAsync(
        NamecheapConnection connection, string privacyId, bool enabled, string forwardToEmail, CancellationToken ct);
    Task<NamecheapReply<RegistrarContact>> GetContactAsync(
        NamecheapConnection connection, NamecheapDomainName domain, CancellationToken ct);
    Task<NamecheapReply> SetContactAsync(
        NamecheapConnection connection, NamecheapDomainName domain, NamecheapContactSet contacts,
        CancellationToken ct);
    Task<NamecheapReply<IReadOnlyList<string>>> GetNameserversAsync(
        NamecheapConnection connection, NamecheapDomainName domain, CancellationToken ct);
    Task<NamecheapReply> SetNameserversAsync(
        NamecheapConnection connection, NamecheapDomainName domain, IReadOnlyList<string> nameservers,
        CancellationToken ct);
    /// <summary>
    /// Takes no list, unlike SetNameserversAsync, because it switches the domain back to the
    /// registrar's own nameservers.
    /// </summary>
    Task<NamecheapReply> UseDefaultNameserversAsync(
        NamecheapConnection connection, NamecheapDomainName domain, CancellationToken ct);
    Task<NamecheapReply<NamecheapDnsZone>> GetHostsAsync(
        NamecheapConnection connection, NamecheapDomainName domain, CancellationToken ct);
    /// <summary>
    /// Takes a whole NamecheapDnsZone, the same type GetHostsAsync returns, so a caller can read a
    /// zone, edit it and write it back.
    /// </summary>
    Task<NamecheapReply> SetHostsAsync(
        NamecheapConnection connection, NamecheapDomainName domain, NamecheapDnsZone zone, CancellationToken ct);
    Task<NamecheapReply<IReadOnlyList<NamecheapEmailForward>>> GetEmailForwardsAsync(
        NamecheapConnection connection, NamecheapDomainName domain, CancellationToken ct);
    Task<NamecheapReply> SetEmailForwardsAsync(
        NamecheapConnection connection, NamecheapDomainName domain,
        IReadOnlyList<NamecheapEmailForward> forwards, CancellationToken ct);
    Task<NamecheapReply<IReadOnlyList<RegistrarTldPricing>>> GetPricingAsync(
        NamecheapConnection connection, CancellationToken ct);
    Task<NamecheapReply<NamecheapAccountSummary>> GetAccountSummaryAsync(
        NamecheapConnection connection, CancellationToken ct);
    /// <summary>
    /// Returns NamecheapPurchase, the same result type as register, transfer and renew.
    /// </summary>
    Task<NamecheapReply<NamecheapPurchase>> ReactivateDomainAsync(
        NamecheapConnection connection, NamecheapDomainName domain, CancellationToken ct);
    Task<NamecheapReply<NamecheapBalance>> GetBalanceAsync(
        NamecheapConnection connection, CancellationToken ct);
}
