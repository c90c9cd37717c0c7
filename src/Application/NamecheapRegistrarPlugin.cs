/*
 * Exposes Namecheap to the host panel by implementing every registrar capability interface and
 * forwarding each call to one of seven operation objects, passing the context and cancellation
 * token through untouched. The constructor builds all seven around one NamecheapApiClient over the
 * injected transport, so they share its request handling and logger. The child nameserver
 * operations also get their own NamecheapNameserverClient on the same transport. Apart from these
 * read-only references the plugin keeps no state, so calls need no set-up order beyond
 * construction. Three members answer NotSupported themselves without contacting the API.
 */
using Hostpanel.Sdk.Base;
using Hostpanel.Sdk.Plugins;
using Hostpanel.Sdk.Plugins.Registrar;
using Hostpanel.Sdk.Plugins.Enums;
using Hostpanel.Sdk.Plugins.Provisioning;
using Hostpanel.Sdk.Plugins.Results;
using Renrelia.Hostpanel.Plugins.Namecheap.Application.Interfaces;
using Renrelia.Hostpanel.Plugins.Namecheap.Domain;
using Renrelia.Hostpanel.Plugins.Namecheap.Domain.Enums;
using Renrelia.Hostpanel.Plugins.Namecheap.Infrastructure;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;

namespace Renrelia.Hostpanel.Plugins.Namecheap.Application;

/// <summary>
/// The domain registrar provider: domain registration, transfer and renewal,
/// availability, nameservers, contacts, registrar locks, DNS records and
/// registrar-level email forwarding.
/// Per-domain operations split a "name.tld" identifier back into its two parts.
/// </summary>
public sealed class NamecheapRegistrarPlugin
    : RegistrarProviderBase,
        IRegistrarOperationsPlugin,
        IRegistrarPlugin,
        IRegistrarEmailForwardingPlugin,
        IRegistrarDnsManagementPlugin,
        IRegistrarWhoisPlugin,
        IRegistrarDomainListPlugin,
        IRegistrarChildNameserversPlugin,
        IRegistrarRestorePlugin,
        IRegistrarBalancePlugin
{
    /// <summary>Stable slug that identifies this plugin.</summary>
    public const string PluginId = "namecheap";
    /// <summary>
    /// Operation objects are split by area. Orders cover availability, register, transfer, renew,
    /// the active check and restore. Settings cover nameservers, locks, privacy, contacts and
    /// outgoing transfer. Account covers pricing, the connection test, WHOIS and balance.
    /// </summary>
    private readonly NamecheapOrderOperations _orders;
    private readonly NamecheapDomainSettingsOperations _settings;
    private readonly NamecheapDnsOperations _dns;
    private readonly NamecheapEmailForwardingOperations _forwarding;
    private readonly NamecheapAccountOperations _account;
    private readonly NamecheapDomainListOperations _domainList;
    private readonly NamecheapChildNameserverOperations _childNameservers;

    /// <summary>
    /// Configuration and logger go to RegistrarProviderBase together with PluginId. The transport
    /// is used only to build the clients below and is not kept as a field.
    /// </summary>
    public NamecheapRegistrarPlugin(
        IConfiguration configuration,
        ILogger<NamecheapRegistrarPlugin> logger,
        IPanelTransport transport)
        : base(PluginId, configuration, logger)
    {
        // A single API client is created here and handed to every operation object, so changing
        // how requests are sent or logged affects all of them at once.
        var api = new NamecheapApiClient(transport, logger);
        _orders = new NamecheapOrderOperations(api, logger);
        _settings = new NamecheapDomainSettingsOperations(api);
        _dns = new NamecheapDnsOperations(api);
        _forwarding = new NamecheapEmailForwardingOperations(api);
        _account = new NamecheapAccountOperations(api, logger);
        _domainList = new NamecheapDomainListOperations(api);
        // Child nameservers are the only area given a second client. It wraps the same transport
        // and logger and is passed alongside the shared API client rather than replacing it.
        _childNameservers = new NamecheapChildNameserverOperations(api, new NamecheapNameserverClient(transport, logger));
    }

    public Task<ValueResult<RegistrarAvailability, RegistrarRefusalReason>> CheckAvailabilityAsync(
        RegistrarAvailabilityContext context,
        CancellationToken ct)
    {
        return _orders.CheckAvailabilityAsync(context, ct);
    }

    public Task<ValueResult<RegistrarOrder, RegistrarRefusalReason>> RegisterAsync(
        RegistrarRegisterContext context,
        CancellationToken ct)
    {
        return _orders.RegisterAsync(context, ct);
    }

    public Task<ValueResult<RegistrarOrder, RegistrarRefusalReason>> TransferAsync(
        RegistrarTransferContext context,
        CancellationToken ct)
    {
        return _orders.TransferAsync(context, ct);
    }

    public Task<ValueResult<RegistrarOrder, RegistrarRefusalReason>> RenewAsync(
        RegistrarRenewContext context,
        CancellationToken ct)
    {
        return _orders.RenewAsync(context, ct);
    }

    /// <summary>
    /// The active-domain check reports its outcome as a RegistrarOrder value, the same type that
    /// registration, transfer, renewal and restore return, and it is served by the order
    /// operations.
    /// </summary>
    public Task<ValueResult<RegistrarOrder, RegistrarRefusalReason>> CheckDomainActiveAsync(
        RegistrarDomainContext context,
        CancellationToken ct)
    {
        return _orders.CheckDomainActiveAsync(context, ct);
    }

    public Task<OperationResult<RegistrarRefusalReason>> CancelTransferAsync(
        RegistrarDomainContext context,
        CancellationToken ct)
    {
        // Cancelling a transfer is answered with NotSupported through an already completed task.
        // No credentials are resolved and nothing is sent, so even an invalid connection gets this
        // answer.
        return Task.FromResult(OperationResult<RegistrarRefusalReason>.NotSupported());
    }

    public Task<OperationResult<RegistrarRefusalReason>> InitiateOutgoingTransferAsync(
        RegistrarDomainContext context,
        CancellationToken ct)
    {
        // Outgoing transfer is handled by the domain settings operations, not by the order
        // operations used for incoming transfers.
        return _settings.InitiateOutgoingTransferAsync(context, ct);
    }

    public Task<ValueResult<RegistrarEppCode, RegistrarRefusalReason>> GetEppCodeAsync(
        RegistrarDomainContext context,
        CancellationToken ct)
    {
        // EPP code retrieval also returns NotSupported at once, as a value result with no
        // RegistrarEppCode, without reading the connection or the domain.
        return Task.FromResult(ValueResult<RegistrarEppCode, RegistrarRefusalReason>.NotSupported());
    }

    public Task<OperationResult<RegistrarRefusalReason>> SetNameserversAsync(
        RegistrarNameserversContext context,
        CancellationToken ct)
    {
        return _settings.SetNameserversAsync(context, ct);
    }

    public Task<OperationResult<RegistrarRefusalReason>> SetAutoRenewAsync(
        RegistrarFlagContext context,
        CancellationToken ct)
    {
        // Auto-renew is unsupported in the same way. The other flag setters that follow, WHOIS
        // privacy and registrar lock, are forwarded to the settings operations.
        return Task.FromResult(OperationResult<RegistrarRefusalReason>.NotSupported());
    }

    public Task<OperationResult<RegistrarRefusalReason>> SetWhoisPrivacyAsync(
        RegistrarFlagContext context,
        CancellationToken ct)
    {
        return _settings.SetWhoisPrivacyAsync(context, ct);
    }

    public Task<OperationResult<RegistrarRefusalReason>> SetRegistrarLockAsync(
        RegistrarFlagContext context,
        CancellationToken ct)
    {
        return _settings.SetRegistrarLockAsync(context, ct);
    }

    public Task<ValueResult<RegistrarContact, RegistrarRefusalReason>> GetContactAsync(
        RegistrarDomainContext context,
        CancellationToken ct)
    {
        return _settings.GetContactAsync(context, ct);
    }

    public Task<OperationResult<RegistrarRefusalReason>> SetContactAsync(
        RegistrarContactContext context,
        CancellationToken ct)
    {
        return _settings.SetContactAsync(context, ct);
    }

    /// <summary>
    /// DNS reads, record add, update and delete, and the DNS management switch further down all go
    /// through the same DNS operations object.
    /// </summary>
    public Task<ValueResult<IReadOnlyList<RegistrarDnsRecord>, RegistrarRefusalReason>> GetDnsRecordsAsync(
        RegistrarDomainContext context,
        CancellationToken ct)
    {
        return _dns.GetDnsRecordsAsync(context, ct);
    }

    public Task<OperationResult<RegistrarRefusalReason>> AddDnsRecordAsync(
        RegistrarDnsRecordContext context,
        CancellationToken ct)
    {
        return _dns.AddDnsRecordAsync(context, ct);
    }

    public Task<OperationResult<RegistrarRefusalReason>> UpdateDnsRecordAsync(
        RegistrarDnsRecordUpdateContext context,
        CancellationToken ct)
    {
        return _dns.UpdateDnsRecordAsync(context, ct);
    }

    public Task<OperationResult<RegistrarRefusalReason>> DeleteDnsRecordAsync(
        RegistrarDnsRecordRemovalContext context,
        CancellationToken ct)
    {
        return _dns.DeleteDnsRecordAsync(context, ct);
    }

    public Task<ValueResult<IReadOnlyList<RegistrarTldPricing>, RegistrarRefusalReason>> GetTldPricingAsync(
        RegistrarPricingContext context,
        CancellationToken ct)
    {
        return _account.GetTldPricingAsync(context, ct);
    }

    /// <summary>
    /// Unlike the other members, the connection test returns a PanelConnectionTestResult rather
    /// than a result carrying a RegistrarRefusalReason.
    /// </summary>
    public Task<PanelConnectionTestResult> TestConnectionAsync(
        RegistrarTestConnectionContext context,
        CancellationToken ct)
    {
        return _account.TestConnectionAsync(context, ct);
    }

    /// <summary>
    /// The forwarding on/off switch and the rule add, update and delete calls share one email
    /// forwarding operations object.
    /// </summary>
    public Task<OperationResult<RegistrarRefusalReason>> SetEmailForwardingAsync(
        RegistrarFlagContext context,
        CancellationToken ct)
    {
        return _forwarding.SetEmailForwardingAsync(context, ct);
    }

    public Task<OperationResult<RegistrarRefusalReason>> AddEmailForwardingRuleAsync(
        RegistrarEmailForwardingRuleContext context,
        CancellationToken ct)
    {
        return _forwarding.AddEmailForwardingRuleAsync(context, ct);
    }

    public Task<OperationResult<RegistrarRefusalReason>> UpdateEmailForwardingRuleAsync(
        RegistrarEmailForwardingRuleContext context,
        CancellationToken ct)
    {
        return _forwarding.UpdateEmailForwardingRuleAsync(context, ct);
    }

    public Task<OperationResult<RegistrarRefusalReason>> DeleteEmailForwardingRuleAsync(
        RegistrarEmailForwardingRemovalContext context,
        CancellationToken ct)
    {
        return _forwarding.DeleteEmailForwardingRuleAsync(context, ct);
    }

    /// <summary>
    /// The DNS management flag goes to the DNS operations, not to the settings operations that
    /// handle the other flags.
    /// </summary>
    public Task<OperationResult<RegistrarRefusalReason>> SetDnsManagementAsync(
        RegistrarFlagContext context,
        CancellationToken ct)
    {
        return _dns.SetDnsManagementAsync(context, ct);
    }

    public Task<ValueResult<RegistrarWhois, RegistrarRefusalReason>> GetWhoisAsync(
        RegistrarWhoisContext context,
        CancellationToken ct)
    {
        return _account.GetWhoisAsync(context, ct);
    }

    /// <summary>
    /// Domain listing returns a RegistrarDomainPage, built by the domain list operations from the
    /// context passed in unchanged.
    /// </summary>
    public Task<ValueResult<RegistrarDomainPage, RegistrarRefusalReason>> ListDomainsAsync(
        RegistrarDomainListContext context,
        CancellationToken ct)
    {
        return _domainList.ListDomainsAsync(context, ct);
    }

    /// <summary>
    /// Create and update take the same RegistrarChildNameserverContext, while delete takes a
    /// removal context. All three go to the child nameserver operations, which hold both clients.
    /// </summary>
    public Task<OperationResult<RegistrarRefusalReason>> CreateChildNameserverAsync(
        RegistrarChildNameserverContext context,
        CancellationToken ct)
    {
        return _childNameservers.CreateAsync(context, ct);
    }

    public Task<OperationResult<RegistrarRefusalReason>> UpdateChildNameserverAsync(
        RegistrarChildNameserverContext context,
        CancellationToken ct)
    {
        return _childNameservers.UpdateAsync(context, ct);
    }

    public Task<OperationResult<RegistrarRefusalReason>> DeleteChildNameserverAsync(
        RegistrarChildNameserverRemovalContext context,
        CancellationToken ct)
    {
        return _childNameservers.DeleteAsync(context, ct);
    }

    /// <summary>
    /// Restore is handled by the order operations and returns a RegistrarOrder like the other order
    /// calls.
    /// </summary>
    public Task<ValueResult<RegistrarOrder, RegistrarRefusalReason>> RestoreDomainAsync(
        RegistrarDomainContext context,
        CancellationToken ct)
    {
        return _orders.RestoreDomainAsync(context, ct);
    }

    /// <summary>
    /// Balance comes from the account operations, alongside pricing, WHOIS and the connection test.
    /// </summary>
    public Task<ValueResult<RegistrarBalance, RegistrarRefusalReason>> GetBalanceAsync(
        RegistrarBalanceContext context,
        CancellationToken ct)
    {
        return _account.GetBalanceAsync(context, ct);
    }
}
