/*
 * Implements the registrar API contract by sending commands to the registrar and turning its
 * answers into typed replies. Queries, changes and purchases go through one shared command runner.
 * Each call gives the runner the command name, a parameter form from NamecheapForms, and either a
 * reader delegate or the result element and success attribute to check. Paged lookups and the
 * account count talk to the sender directly, check for a refusal first, and then parse. The sender
 * and the refusal classifier are built once and shared, so both paths use the same transport and
 * logger.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Hostpanel.Sdk.Plugins.Provisioning;
using Hostpanel.Sdk.Plugins.Registrar;
using Renrelia.Hostpanel.Plugins.Namecheap.Domain;
using Renrelia.Hostpanel.Plugins.Namecheap.Domain.Enums;
using Renrelia.Hostpanel.Plugins.Namecheap.Infrastructure.Configuration;
using Renrelia.Hostpanel.Plugins.Namecheap.Infrastructure.Wire;
using Renrelia.Hostpanel.Plugins.Namecheap.Infrastructure.Xml;
using Renrelia.Hostpanel.Plugins.Namecheap.Application.Interfaces;
using Microsoft.Extensions.Logging;

namespace Renrelia.Hostpanel.Plugins.Namecheap.Infrastructure;

/// <summary>The single place that speaks to Namecheap.</summary>
/// <remarks>
/// <para>Every operation here is a round trip:
/// 1) build the parameter form for the command; 2) send it;
/// 3) classify the answer as a refusal or not; 4) read the facts we need, or
/// report that Namecheap had nothing to say.
///
/// The classifier in <see cref="NamecheapAnswers"/> runs first, so that a refusal is
/// reported as one instead of being read as a result.</para>
/// </remarks>
internal sealed class NamecheapApiClient : INamecheapApi
{
  /// <summary>
  /// The same sender is used by the runner and by the methods that send on their own, so every
  /// request leaves through one transport.
  /// </summary>
  private readonly NamecheapRequestSender _sender;
  /// <summary>
  /// Holds the logger and decides whether an answer is a refusal; only IsLastPage is used
  /// statically.
  /// </summary>
  private readonly NamecheapAnswers _answers;
  /// <summary>
  /// Built from the two fields above, so queries sent through it are classified the same way as the
  /// hand-written paging code.
  /// </summary>
  private readonly NamecheapCommandRunner _runner;

  public NamecheapApiClient(IPanelTransport transport, ILogger logger)
  {
    _sender = new NamecheapRequestSender(transport);
    _answers = new NamecheapAnswers(logger);
    // Must come after the sender and classifier are assigned, or the runner would be handed null
    // fields.
    _runner = new NamecheapCommandRunner(_sender, _answers);
  }

  public NamecheapConnection? Resolve(RegistrarConnection connection)
  {
    // The endpoint comes from the configured API URL together with the test-mode flag; null here
    // means neither gave a usable endpoint.
    string? endpoint = NamecheapEndpoints.Resolve(connection.ApiUrl, connection.TestMode);
    // Callers get null for an unusable connection, either because no endpoint was found or because
    // TryCreate declined the connection settings.
    return endpoint is null ? null : NamecheapConnection.TryCreate(connection, endpoint);
  }

  /// <summary>
  /// The full domain name is passed to the reader so it can pick out the availability entry for
  /// that exact name.
  /// </summary>
  public Task<NamecheapReply<RegistrarAvailability>> CheckAvailabilityAsync(
      NamecheapConnection connection, NamecheapDomainName domain, CancellationToken ct) =>
      _runner.QueryAsync(connection, NamecheapCommands.Check, NamecheapForms.Check(domain),
          r => NamecheapDomainReader.ReadAvailability(r, domain.Full, NamecheapCommands.Check),
          ct);

  /// <summary>Walks the account's domains until Namecheap has nothing left to offer.</summary>
  /// <remarks>
  /// <para>The listing is the join point: of everything the credentials list, this is the
  /// domain we were asked about. The bound on the loop is ours.</para>
  /// </remarks>
  public async Task<NamecheapReply<NamecheapDomainSummary>> FindDomainAsync(
      NamecheapConnection connection, NamecheapDomainName domain, CancellationToken ct)
  {
    // Pages run from FirstPage to MaxListPages inclusive, so at most (MaxListPages - FirstPage +
    // 1) requests are sent; with 1 and 5 that is five calls.
    for (int page = NamecheapPaging.FirstPage; page <= NamecheapPaging.MaxListPages; page++)
    {
      // The full name is sent as the search term to narrow each page, but entries are still
      // compared below because a page can hold other names.
      NamecheapReply<NamecheapDomainPage> listed = await ListDomainsPageAsync(connection, domain.Full, page, ct);
      // A refusal on any page stops the walk and is passed on under the summary's reply type, so
      // no later pages are requested.
      if (listed.Failure is { } refusal)
        return NamecheapReply<NamecheapDomainSummary>.Refused(refusal);

      // Reached only once no refusal was reported for this page.
      NamecheapDomainPage data = listed.Require();
      // Names are compared without regard to case, so a listed "Example.COM" matches a request for
      // "example.com".
      NamecheapDomainSummary? match = data.Items
          .FirstOrDefault(entry => string.Equals(entry.Name, domain.Full, StringComparison.OrdinalIgnoreCase));
      if (match is not null)
        return NamecheapReply<NamecheapDomainSummary>.Answered(match);

      // An answer with no value means the domain is not in this account, which callers can tell
      // apart from a refusal.
      if (data.IsLast)
        return NamecheapReply<NamecheapDomainSummary>.Answered(null);
    }

    // Reached only when every page up to the bound was read without a match and without a last
    // page, which is reported as an unexpected reply rather than as "not found".
    throw new NamecheapUnexpectedReplyException(NamecheapCommands.GetList);
  }

  /// <summary>One page of <c>namecheap.domains.getList</c>.</summary>
  public async Task<NamecheapReply<NamecheapDomainPage>> ListDomainsPageAsync(
      NamecheapConnection connection, string? searchTerm, int page, CancellationToken ct)
  {
    // Page size is fixed here so that IsLastPage below can judge a short page against the same
    // size.
    var body = NamecheapForms.List(searchTerm, page, NamecheapPaging.ListPageSize);
    // Sent directly instead of through the runner because the result needs the requested page
    // number to decide whether this page is the last.
    NamecheapResponse reply = await _sender.SendAsync(connection, NamecheapCommands.GetList, body, ct);
    if (_answers.RefusalOf(reply, NamecheapCommands.GetList) is { } refused)
      return NamecheapReply<NamecheapDomainPage>.Refused(refused);

    // Parsed only after the refusal check, so an error answer is never read as an empty list.
    NamecheapPage<NamecheapDomainSummary> data = NamecheapDomainReader.ReadList(reply.CommandResponse, NamecheapCommands.GetList);
    // Whether this is the last page is worked out from the parsed page, the requested page number
    // and the page size.
    return NamecheapReply<NamecheapDomainPage>.Answered(
        new NamecheapDomainPage(data.Items, NamecheapAnswers.IsLastPage(data, page, NamecheapPaging.ListPageSize)));
  }

  /// <inheritdoc />
  /// <remarks>
  /// <para>
  /// The transfer list for the account at one status, joined on the name of the domain
  /// asked about. The bound on this loop is ours.
  /// </para>
  /// </remarks>
  public async Task<NamecheapReply<string>> FindTransferAsync(
      NamecheapConnection connection, NamecheapDomainName domain, NamecheapTransferStatus status,
      CancellationToken ct)
  {
    // Uses the same page bound as FindDomainAsync, but builds the loop here because the transfer
    // list is filtered by status.
    for (int page = NamecheapPaging.FirstPage; page <= NamecheapPaging.MaxListPages; page++)
    {
      // The form is rebuilt for each page and carries the domain, the page number and the transfer
      // status.
      var body = NamecheapForms.TransferList(domain, page, status);
      NamecheapResponse reply = await _sender.SendAsync(connection, NamecheapCommands.TransferGetList, body, ct);
      if (_answers.RefusalOf(reply, NamecheapCommands.TransferGetList) is { } refused)
        return NamecheapReply<string>.Refused(refused);

      // Transfer entries are reduced to domain names, so the match below is on names alone.
      NamecheapPage<string> data = NamecheapDomainReader.ReadTransfers(reply.CommandResponse, NamecheapCommands.TransferGetList);
      // The name is returned as the registrar listed it, which may differ in case from the
      // request.
      string? match = data.Items.FirstOrDefault(name => string.Equals(name, domain.Full, StringComparison.OrdinalIgnoreCase));
      if (match is not null)
        return NamecheapReply<string>.Answered(match);

      // Same last-page rule as the domain listing, with the same fixed page size.
      if (NamecheapAnswers.IsLastPage(data, page, NamecheapPaging.ListPageSize))
        return NamecheapReply<string>.Answered(null);
    }

    // As in FindDomainAsync: a full run of pages without a match or an end is treated as an
    // unexpected reply.
    throw new NamecheapUnexpectedReplyException(NamecheapCommands.TransferGetList);
  }

  /// <inheritdoc />
  public Task<NamecheapReply<NamecheapDomainInfo>> GetDomainInfoAsync(
      NamecheapConnection connection, NamecheapDomainName domain, CancellationToken ct) =>
      _runner.QueryAsync(connection, NamecheapCommands.GetInfo, NamecheapForms.Domain(domain),
          r => NamecheapDomainReader.ReadInfo(r, NamecheapCommands.GetInfo), ct);

  /// <summary>
  /// The last delegate returns null, so no expiry date is read from the registration answer;
  /// Register is the result element and Registered the attribute that confirms it.
  /// </summary>
  public Task<NamecheapReply<NamecheapPurchase>> RegisterDomainAsync(
      NamecheapConnection connection, NamecheapDomainName domain, int years, bool whoisPrivacy,
      IReadOnlyList<string> nameservers, NamecheapContactSet contacts, CancellationToken ct)
      => _runner.PurchaseAsync(connection, NamecheapCommands.Create,
          NamecheapForms.Register(domain, years, whoisPrivacy, nameservers, contacts),
          NamecheapResults.Register, NamecheapResults.Registered, _ => null, ct);

  /// <inheritdoc />
  /// <remarks>
  /// <para>
  /// There is no expiry date on transfer's answer.
  /// </para>
  /// </remarks>
  public Task<NamecheapReply<NamecheapPurchase>> TransferDomainAsync(
      NamecheapConnection connection, NamecheapDomainName domain, string eppCode, bool whoisPrivacy,
      CancellationToken ct)
      => _runner.PurchaseAsync(connection, NamecheapCommands.TransferCreate,
          NamecheapForms.Transfer(domain, eppCode, whoisPrivacy),
          NamecheapResults.Transfer, NamecheapResults.Transferred, _ => null, ct);

  /// <inheritdoc />
  /// <remarks>
  /// <para>
  /// Read as what Namecheap charged, taken together with where the expiry date landed.
  /// </para>
  /// </remarks>
  public Task<NamecheapReply<NamecheapPurchase>> RenewDomainAsync(
      NamecheapConnection connection, NamecheapDomainName domain, int years, CancellationToken ct) =>
      _runner.PurchaseAsync(connection, NamecheapCommands.Renew, NamecheapForms.Renew(domain, years),
          NamecheapResults.Renew, NamecheapResults.Renewed, NamecheapDomainReader.ReadRenewedExpiry, ct);

  /// <summary>
  /// Locking and unlocking share one command, result element and success attribute; only the form
  /// carries the flag.
  /// </summary>
  public Task<NamecheapReply> SetRegistrarLockAsync(NamecheapConnection connection,
      NamecheapDomainName domain, bool locked, CancellationToken ct) =>
      _runner.ChangeAsync(connection, NamecheapCommands.SetRegistrarLock,
          NamecheapForms.RegistrarLock(domain, locked), NamecheapResults.Lock, NamecheapResults.Success, ct);

  /// <inheritdoc />
  /// <remarks>WhoisGuard is switched through two commands that differ only in their name,
  /// and so do the result elements of their answers.</remarks>
  public Task<NamecheapReply> SetPrivacyAsync(
      NamecheapConnection connection, string privacyId, bool enabled,
      string? forwardToEmail, CancellationToken ct)
  {
    // The command and its result element are both chosen from the same flag, so they always match:
    // enabled=false gives PrivacyDisable for both.
    string command = enabled ? NamecheapCommands.PrivacyEnable : NamecheapCommands.PrivacyDisable;
    string result = enabled ? NamecheapResults.PrivacyEnable : NamecheapResults.PrivacyDisable;
    // The form gets the privacy id, the flag and the optional forwarding address whichever way the
    // switch goes.
    return _runner.ChangeAsync(connection, command,
        NamecheapForms.Privacy(privacyId, enabled, forwardToEmail), result, NamecheapResults.Success, ct);
  }

  /// <summary>
  /// Only the registrant is read from the contacts answer, though SetContactAsync sends a whole
  /// contact set.
  /// </summary>
  public Task<NamecheapReply<RegistrarContact>> GetContactAsync(NamecheapConnection connection,
      NamecheapDomainName domain, CancellationToken ct) =>
      _runner.QueryAsync(connection, NamecheapCommands.GetContacts, NamecheapForms.Domain(domain),
          r => NamecheapContactReader.ReadRegistrant(r, NamecheapCommands.GetContacts), ct);

  /// <inheritdoc />
  public Task<NamecheapReply> SetContactAsync(NamecheapConnection connection,
      NamecheapDomainName domain, NamecheapContactSet contacts, CancellationToken ct) =>
      _runner.ChangeAsync(connection, NamecheapCommands.SetContacts,
          NamecheapForms.Contact(domain, contacts), NamecheapResults.Contact, NamecheapResults.Success, ct);

  /// <summary>
  /// The DNS commands here take the Split form of the domain, while domain info and contacts take
  /// the Domain form.
  /// </summary>
  public Task<NamecheapReply<IReadOnlyList<string>>> GetNameserversAsync(
      NamecheapConnection connection, NamecheapDomainName domain, CancellationToken ct) =>
      _runner.QueryAsync(connection, NamecheapCommands.DnsGetList, NamecheapForms.Split(domain),
          r => NamecheapDnsReader.ReadNameservers(r, NamecheapCommands.DnsGetList), ct);

  /// <summary>
  /// Success is confirmed through the Updated attribute, not Success as in most other changes.
  /// </summary>
  public Task<NamecheapReply> SetNameserversAsync(
      NamecheapConnection connection, NamecheapDomainName domain,
      IReadOnlyList<string> nameservers, CancellationToken ct) =>
      _runner.ChangeAsync(connection, NamecheapCommands.DnsSetCustom,
          NamecheapForms.Nameservers(domain, nameservers), NamecheapResults.CustomNameserver, NamecheapResults.Updated, ct);

  /// <summary>
  /// Sends no nameserver list; it checks the same Updated attribute as SetNameserversAsync, under
  /// its own result element.
  /// </summary>
  public Task<NamecheapReply> UseDefaultNameserversAsync(
      NamecheapConnection connection, NamecheapDomainName domain, CancellationToken ct) =>
      _runner.ChangeAsync(connection, NamecheapCommands.DnsSetDefault,
          NamecheapForms.Split(domain), NamecheapResults.DefaultNameserver, NamecheapResults.Updated, ct);

  /// <summary>
  /// Returns the zone in the shape SetHostsAsync takes, so it can be read, edited and sent back.
  /// </summary>
  public Task<NamecheapReply<NamecheapDnsZone>> GetHostsAsync(
      NamecheapConnection connection, NamecheapDomainName domain, CancellationToken ct) =>
      _runner.QueryAsync(connection, NamecheapCommands.DnsGetHosts, NamecheapForms.Split(domain),
          r => NamecheapDnsReader.ReadHosts(r, NamecheapCommands.DnsGetHosts), ct);

  /// <summary>
  /// The whole zone goes into one form, so records left out of it are not sent.
  /// </summary>
  public Task<NamecheapReply> SetHostsAsync(NamecheapConnection connection,
      NamecheapDomainName domain, NamecheapDnsZone zone, CancellationToken ct) =>
      _runner.ChangeAsync(connection, NamecheapCommands.DnsSetHosts, NamecheapForms.Hosts(domain, zone),
          NamecheapResults.Hosts, NamecheapResults.Success, ct);

  /// <summary>
  /// Although grouped with the DNS commands, email forwarding takes the Domain form rather than the
  /// Split form.
  /// </summary>
  public Task<NamecheapReply<IReadOnlyList<NamecheapEmailForward>>> GetEmailForwardsAsync(
      NamecheapConnection connection, NamecheapDomainName domain, CancellationToken ct) =>
      _runner.QueryAsync(connection, NamecheapCommands.DnsGetEmailForwarding, NamecheapForms.Domain(domain),
          r => NamecheapDnsReader.ReadForwards(r, NamecheapCommands.DnsGetEmailForwarding), ct);

  /// <summary>
  /// The full list of forwards is sent in one form and confirmed through the Success attribute.
  /// </summary>
  public Task<NamecheapReply> SetEmailForwardsAsync(NamecheapConnection connection,
      NamecheapDomainName domain, IReadOnlyList<NamecheapEmailForward> forwards, CancellationToken ct) =>
      _runner.ChangeAsync(connection, NamecheapCommands.DnsSetEmailForwarding,
          NamecheapForms.EmailForwards(domain, forwards), NamecheapResults.Forwarding, NamecheapResults.Success, ct);

  /// <summary>
  /// Pricing needs no domain, so only the connection and the pricing form are sent.
  /// </summary>
  public Task<NamecheapReply<IReadOnlyList<RegistrarTldPricing>>> GetPricingAsync(
      NamecheapConnection connection, CancellationToken ct) =>
      _runner.QueryAsync(connection, NamecheapCommands.GetPricing, NamecheapForms.Pricing(),
          r => NamecheapPricingReader.Read(r, NamecheapCommands.GetPricing), ct);

  /// <summary>
  /// Reuses the domain-list command with a counting form instead of a separate command.
  /// </summary>
  public async Task<NamecheapReply<NamecheapAccountSummary>> GetAccountSummaryAsync(
      NamecheapConnection connection, CancellationToken ct)
  {
    NamecheapResponse reply = await _sender.SendAsync(connection, NamecheapCommands.GetList,
        NamecheapForms.Count(), ct);
    // As with the paged list, a refusal is returned before the answer is parsed.
    if (_answers.RefusalOf(reply, NamecheapCommands.GetList) is { } refused)
      return NamecheapReply<NamecheapAccountSummary>.Refused(refused);

    // Parsed with the ordinary list reader; only its total is used, and the items are ignored.
    NamecheapPage<NamecheapDomainSummary> data =
        NamecheapDomainReader.ReadList(reply.CommandResponse, NamecheapCommands.GetList);
    // The count is the total the reply reports; a reply without one cannot answer at all.
    if (data.TotalItems is not { } total)
      throw new NamecheapUnexpectedReplyException(NamecheapCommands.GetList);

    // The summary carries only the domain count taken from the reply's total.
    return NamecheapReply<NamecheapAccountSummary>.Answered(new NamecheapAccountSummary(total));
  }

  /// <inheritdoc />
  public Task<NamecheapReply<NamecheapPurchase>> ReactivateDomainAsync(
      NamecheapConnection connection, NamecheapDomainName domain, CancellationToken ct) =>
      _runner.PurchaseAsync(connection, NamecheapCommands.Reactivate,
          NamecheapForms.Reactivate(domain), NamecheapResults.Reactivate, NamecheapResults.Success, _ => null, ct);

  /// <summary>The account's balances.</summary>
  public Task<NamecheapReply<NamecheapBalance>> GetBalanceAsync(
      NamecheapConnection connection, CancellationToken ct) =>
      _runner.QueryAsync(connection, NamecheapCommands.GetBalances, new Dictionary<string, string>(StringComparer.Ordinal),
          r => NamecheapBalanceReader.Read(r, NamecheapCommands.GetBalances), ct);
}
