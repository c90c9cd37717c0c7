/*
 * Wraps the registrar API for four account-wide calls: TLD pricing, the balance, one domain's
 * Whois and a connection test. Each call first turns the panel's connection into credentials with
 * _api.Resolve. A null result ends the call before any request is sent. Each reply carries a
 * Failure that is mapped to a refusal result, and the value is taken with Require only when
 * Failure is null. The connection test also turns transport exceptions into a ConnectionFailed
 * outcome, while a cancellation the caller asked for still propagates.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Hostpanel.Sdk.Plugins.Enums;
using Hostpanel.Sdk.Plugins.Http;
using Hostpanel.Sdk.Plugins.Provisioning;
using Hostpanel.Sdk.Plugins.Registrar;
using Hostpanel.Sdk.Plugins.Results;
using Renrelia.Hostpanel.Plugins.Namecheap.Application.Interfaces;
using Renrelia.Hostpanel.Plugins.Namecheap.Domain;
using Renrelia.Hostpanel.Plugins.Namecheap.Domain.Enums;
using Microsoft.Extensions.Logging;

namespace Renrelia.Hostpanel.Plugins.Namecheap.Application;

/// <summary>Publishes the account-level Namecheap operations: the TLD pricing, the balance, the Whois and the connection test. A request Namecheap refuses is reported as a result, not thrown.</summary>
internal sealed class NamecheapAccountOperations
{
    // -----------------------------------------------------------------------
    // The registrar's own name, as reported in the Whois.
    // -----------------------------------------------------------------------

    private const string RegistrarName = "Namecheap";

    /// <summary>
    /// The API client shared by every operation, used both to resolve connections and to send the
    /// requests.
    /// </summary>
    private readonly INamecheapApi _api;
    private readonly ILogger _logger;

    public NamecheapAccountOperations(INamecheapApi api, ILogger logger)
    {
        _api = api;
        _logger = logger;
    }

    /// <summary>Namecheap's price list for the TLDs the account can register.</summary>
    public async Task<ValueResult<IReadOnlyList<RegistrarTldPricing>, RegistrarRefusalReason>> GetTldPricingAsync(
        RegistrarPricingContext context,
        CancellationToken ct)
    {
        // A null connection stops here as a no-access result, so pricing never reaches the network
        // without credentials.
        var connection = _api.Resolve(context.Connection);
        if (connection is null)
        {
            return NamecheapOutcomes.ValueNoAccess<IReadOnlyList<RegistrarTldPricing>>();
        }

        var reply = await _api.GetPricingAsync(connection, ct);

        // The switch has two arms: a non-null failure becomes a refusal, and null means success,
        // so Require is only reached on a reply that reported no failure.
        return reply.Failure switch
        {
            NamecheapFailure failure => NamecheapOutcomes.ValueFailure<IReadOnlyList<RegistrarTldPricing>>(failure),
            null => ValueResult<IReadOnlyList<RegistrarTldPricing>, RegistrarRefusalReason>.Done(reply.Require()),
        };
    }

    /// <summary>
    /// Follows the same pattern as pricing, then copies the reply's currency and available amount
    /// into the SDK's balance type.
    /// </summary>
    public async Task<ValueResult<RegistrarBalance, RegistrarRefusalReason>> GetBalanceAsync(
        RegistrarBalanceContext context,
        CancellationToken ct)
    {
        var connection = _api.Resolve(context.Connection);
        if (connection is null)
        {
            return NamecheapOutcomes.ValueNoAccess<RegistrarBalance>();
        }

        var reply = await _api.GetBalanceAsync(connection, ct);

        if (reply.Failure is { } failure)
        {
            return NamecheapOutcomes.ValueFailure<RegistrarBalance>(failure);
        }

        var balance = reply.Require();

        return ValueResult<RegistrarBalance, RegistrarRefusalReason>.Done(
            new RegistrarBalance(balance.Currency, balance.Available));
    }

    /// <summary>
    /// The lambda makes two requests in order, domain info and then the contact, and returns the
    /// first failure without making the second request.
    /// </summary>
    public Task<ValueResult<RegistrarWhois, RegistrarRefusalReason>> GetWhoisAsync(
        RegistrarWhoisContext context,
        CancellationToken ct) =>
        NamecheapTargets.ValueAsync(_api, context.Connection, context.DomainName,
            async (connection, domain) =>
            {
                var info = await _api.GetDomainInfoAsync(connection, domain, ct);

                if (info.Failure is { } infoFailure)
                {
                    return NamecheapOutcomes.ValueFailure<RegistrarWhois>(infoFailure);
                }

                var details = info.Require();

                // RegistrarWhois needs both dates, so a successful reply that lacks either one
                // throws as a malformed reply instead of being reported as a refusal.
                if (details.CreatedAt is not { } createdAt || details.ExpiresAt is not { } expiresAt)
                {
                    throw new NamecheapUnexpectedReplyException("GetWhoisAsync");
                }

                var contact = await _api.GetContactAsync(connection, domain, ct);

                if (contact.Failure is { } contactFailure)
                {
                    return NamecheapOutcomes.ValueFailure<RegistrarWhois>(contactFailure);
                }

                // A contact reply with no failure may still hold no value; the registrant name is
                // then empty, and the Whois is still returned.
                var registrant = contact.Value;

                var registrantName = registrant is null ? string.Empty : NameOf(registrant);

                return ValueResult<RegistrarWhois, RegistrarRefusalReason>.Done(
                    new RegistrarWhois(RegistrarName, registrantName, createdAt, expiresAt));
            });

    /// <summary>Verifies the configured credentials by reading the account summary and reports the number of domains it holds. A refusal or a network failure is an answer about the connection, never an error.</summary>
    public async Task<PanelConnectionTestResult> TestConnectionAsync(
        RegistrarTestConnectionContext context,
        CancellationToken ct)
    {
        var connection = _api.Resolve(context.Connection);

        if (connection is null)
        {
            return PanelConnectionTestResult.Failed(PanelConnectionOutcome.MissingCredentials);
        }

        NamecheapReply<NamecheapAccountSummary> reply;

        try
        {
            // Only the account summary request is guarded, because a failure to reach the server
            // is itself the test's answer.
            reply = await _api.GetAccountSummaryAsync(connection, ct);
        }
        catch (Exception exception) when (IsUnreachable(exception, ct))
        {
            // Only the exception's type name is logged, not its message.
            _logger.LogWarning(
                "The Namecheap connection test could not reach Namecheap: {ErrorType}.",
                exception.GetType().Name);

            return PanelConnectionTestResult.Failed(PanelConnectionOutcome.ConnectionFailed);
        }

        if (reply.Failure is { } failure)
        {
            _logger.LogWarning("Namecheap refused the connection test: {Failure}.", failure);

            // Only AccessDenied is reported as missing access; every other failure counts as a
            // failed connection.
            return PanelConnectionTestResult.Failed(failure == NamecheapFailure.AccessDenied
                ? PanelConnectionOutcome.MissingAccess
                : PanelConnectionOutcome.ConnectionFailed);
        }

        return PanelConnectionTestResult.Connected(domainCount: reply.Require().DomainCount);
    }

    /// <summary>
    /// Acts as the catch filter. HTTP, plugin-HTTP and malformed-reply exceptions count as
    /// unreachable, and so does a cancellation the caller did not request, such as an HttpClient
    /// timeout. When ct itself is cancelled, the exception propagates, as does every other
    /// exception type.
    /// </summary>
    private static bool IsUnreachable(Exception exception, CancellationToken ct) =>
        exception is HttpRequestException or PluginHttpException or NamecheapUnexpectedReplyException ||
        exception is OperationCanceledException && !ct.IsCancellationRequested;

    // -----------------------------------------------------------------------
    // The registrant's name: a company's own name when it files one, the
    // person's otherwise.
    // -----------------------------------------------------------------------

    private static string NameOf(RegistrarContact contact) =>
        string.IsNullOrWhiteSpace(contact.Organization)
            ? (contact.FirstName + " " + contact.LastName).Trim()
            : contact.Organization.Trim();
}
