using Hostpanel.Sdk.Plugins.Enums;
using Hostpanel.Sdk.Plugins.Registrar;
using Hostpanel.Sdk.Plugins.Results;
using Renrelia.Hostpanel.Plugins.Namecheap.Application.Interfaces;
using Renrelia.Hostpanel.Plugins.Namecheap.Domain;
using Renrelia.Hostpanel.Plugins.Namecheap.Domain.Enums;
using Microsoft.Extensions.Logging;

namespace Renrelia.Hostpanel.Plugins.Namecheap.Application;

/// <summary>
/// The orders: availability, registration, transfer, renewal, the active check and restore. Every
/// check runs before a request is sent, and a refusal from Namecheap comes back as a result.
/// </summary>
internal sealed class NamecheapOrderOperations
{
    private readonly INamecheapApi _api;
    private readonly ILogger _logger;

    public NamecheapOrderOperations(INamecheapApi api, ILogger logger)
    {
        _api = api;
        _logger = logger;
    }

    /// <summary>
    /// A name that does not split is not one Namecheap could register, so it is refused as
    /// unavailable rather than not found.
    /// </summary>
    public Task<ValueResult<RegistrarAvailability, RegistrarRefusalReason>> CheckAvailabilityAsync(
        RegistrarAvailabilityContext context,
        CancellationToken ct) =>
        NamecheapTargets.ValueAsync(_api, context.Connection, context.DomainName,
            () => NamecheapOutcomes.ValueRefused<RegistrarAvailability>(RegistrarRefusalReason.DomainUnavailable),
            async (connection, domain) =>
            {
                var reply = await _api.CheckAvailabilityAsync(connection, domain, ct);
                return reply.Failure is { } failure
                    ? NamecheapOutcomes.ValueFailure<RegistrarAvailability>(failure)
                    : ValueResult<RegistrarAvailability, RegistrarRefusalReason>.Done(reply.Require());
            });

    /// <summary>
    /// An empty nameserver list leaves the domain on Namecheap's own DNS.
    /// </summary>
    public Task<ValueResult<RegistrarOrder, RegistrarRefusalReason>> RegisterAsync(
        RegistrarRegisterContext context,
        CancellationToken ct) =>
        NamecheapTargets.ValueAsync(_api, context.Connection, context.DomainName,
            () => NamecheapOutcomes.ValueRefused<RegistrarOrder>(RegistrarRefusalReason.DomainUnavailable),
            async (connection, domain) =>
            {
                if (!NamecheapLimits.IsValidYears(context.Years)
                    || !NamecheapExtendedAttributes.AreSendable(context.ExtendedAttributes))
                {
                    return NamecheapOutcomes.ValueRefused<RegistrarOrder>(RegistrarRefusalReason.Unsupported);
                }

                var contacts = NamecheapContactSet.From(context.Contact, context.RoleContacts);
                if (!contacts.IsComplete())
                {
                    return NamecheapOutcomes.ValueRefused<RegistrarOrder>(RegistrarRefusalReason.MissingContactInfo);
                }

                var purchase = await _api.RegisterDomainAsync(
                    connection, domain, context.Years, context.WhoisPrivacy, context.Nameservers, contacts, ct);
                return Ordered(purchase, "registration", domain, RegistrarOrderStatus.Active, domain.Full);
            });

    /// <summary>
    /// A transfer Namecheap accepts is still pending; the active check follows it from there.
    /// </summary>
    public Task<ValueResult<RegistrarOrder, RegistrarRefusalReason>> TransferAsync(
        RegistrarTransferContext context,
        CancellationToken ct) =>
        NamecheapTargets.ValueAsync(_api, context.Connection, context.DomainName,
            async (connection, domain) => Ordered(
                await _api.TransferDomainAsync(connection, domain, context.EppCode, context.WhoisPrivacy, ct),
                "transfer", domain, RegistrarOrderStatus.Pending, domain.Full));

    public Task<ValueResult<RegistrarOrder, RegistrarRefusalReason>> RenewAsync(
        RegistrarRenewContext context,
        CancellationToken ct) =>
        NamecheapTargets.ValueAsync(_api, context.Connection, context.Domain.Name,
            async (connection, domain) => NamecheapLimits.IsValidYears(context.Years)
                ? Ordered(
                    await _api.RenewDomainAsync(connection, domain, context.Years, ct),
                    "renewal", domain, RegistrarOrderStatus.Active, NamecheapTargets.ReferenceOf(context.Domain, domain))
                : NamecheapOutcomes.ValueRefused<RegistrarOrder>(RegistrarRefusalReason.Unsupported));

    /// <summary>
    /// A domain in the account is active, or expired; one that is not may still be on its way in,
    /// so the transfers in progress are searched, then the cancelled ones.
    /// </summary>
    public Task<ValueResult<RegistrarOrder, RegistrarRefusalReason>> CheckDomainActiveAsync(
        RegistrarDomainContext context,
        CancellationToken ct) =>
        InAccountAsync(context, async (connection, domain, summary, reference) =>
        {
            if (summary is not null)
            {
                return Done(summary.IsExpired ? RegistrarOrderStatus.Expired : RegistrarOrderStatus.Active, reference, summary.ExpiresAt);
            }

            foreach (var (transfer, status) in new[]
                     {
                         (NamecheapTransferStatus.InProgress, RegistrarOrderStatus.Pending),
                         (NamecheapTransferStatus.Cancelled, RegistrarOrderStatus.Failed),
                     })
            {
                var listed = await _api.FindTransferAsync(connection, domain, transfer, ct);
                if (listed.Failure is { } failure)
                {
                    return NamecheapOutcomes.ValueFailure<RegistrarOrder>(failure);
                }

                if (listed.Value is not null)
                {
                    return Done(status, reference, null);
                }
            }

            return ValueResult<RegistrarOrder, RegistrarRefusalReason>.NotFound();
        }, ct);

    /// <summary>
    /// Only an expired domain is reactivated; one that has not expired is active already and
    /// nothing is sent.
    /// </summary>
    public Task<ValueResult<RegistrarOrder, RegistrarRefusalReason>> RestoreDomainAsync(
        RegistrarDomainContext context,
        CancellationToken ct) =>
        InAccountAsync(context, async (connection, domain, summary, reference) => summary switch
        {
            null => ValueResult<RegistrarOrder, RegistrarRefusalReason>.NotFound(),
            { IsExpired: true } => Ordered(
                await _api.ReactivateDomainAsync(connection, domain, ct), "reactivation", domain, RegistrarOrderStatus.Active, reference),
            _ => Done(RegistrarOrderStatus.Active, reference, summary.ExpiresAt),
        }, ct);

    /// <summary>
    /// Looks the domain up in the account first; run gets its summary, or null when the account
    /// does not hold it, with the reference the order carries.
    /// </summary>
    private Task<ValueResult<RegistrarOrder, RegistrarRefusalReason>> InAccountAsync(
        RegistrarDomainContext context,
        Func<NamecheapConnection, NamecheapDomainName, NamecheapDomainSummary?, string, Task<ValueResult<RegistrarOrder, RegistrarRefusalReason>>> run,
        CancellationToken ct) =>
        NamecheapTargets.ValueAsync(_api, context.Connection, context.Domain.Name, async (connection, domain) =>
        {
            var found = await _api.FindDomainAsync(connection, domain, ct);
            return found.Failure is { } failure
                ? NamecheapOutcomes.ValueFailure<RegistrarOrder>(failure)
                : await run(connection, domain, found.Value, NamecheapTargets.ReferenceOf(context.Domain, domain));
        });

    /// <summary>
    /// A purchase that went through becomes the order, and is logged with its domain.
    /// </summary>
    private ValueResult<RegistrarOrder, RegistrarRefusalReason> Ordered(
        NamecheapReply<NamecheapPurchase> purchase,
        string kind,
        NamecheapDomainName domain,
        RegistrarOrderStatus status,
        string reference)
    {
        if (purchase.Failure is { } failure)
        {
            return NamecheapOutcomes.ValueFailure<RegistrarOrder>(failure);
        }

        _logger.LogInformation("Namecheap accepted the {Purchase} of {Domain}.", kind, domain.Full);
        return Done(status, reference, purchase.Require().ExpiresAt);
    }

    private static ValueResult<RegistrarOrder, RegistrarRefusalReason> Done(
        RegistrarOrderStatus status,
        string reference,
        DateTimeOffset? expiresAt) =>
        ValueResult<RegistrarOrder, RegistrarRefusalReason>.Done(new RegistrarOrder(status, reference, expiresAt));
}
