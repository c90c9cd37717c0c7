/*
 * Reads and edits a domain's DNS records through INamecheapApi, passing each public operation to
 * NamecheapTargets, which resolves the connection and domain name before the lambda runs. A read
 * returns the zone's hosts converted by ToRecord, and any host that does not convert is dropped.
 * Add, update and delete all go through ModifyAsync, which fetches the zone and refuses it when
 * IsUsingOurDns is false. It hands a copy of the host list to the caller's edit and calls
 * SetHostsAsync only when that edit answers null. SetDnsManagementAsync works from the domain
 * summary instead of the zone, and the only switch it can make is to the default nameservers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Hostpanel.Sdk.Plugins.Enums;
using Hostpanel.Sdk.Plugins.Registrar;
using Hostpanel.Sdk.Plugins.Results;
using Renrelia.Hostpanel.Plugins.Namecheap.Application.Interfaces;
using Renrelia.Hostpanel.Plugins.Namecheap.Domain;
using Renrelia.Hostpanel.Plugins.Namecheap.Domain.Enums;

namespace Renrelia.Hostpanel.Plugins.Namecheap.Application;

/// <summary>
/// The DNS record operations. Namecheap keeps the entire zone in ONE
/// setHosts call, so each write is a read-modify-write of that document.
/// </summary>
internal sealed class NamecheapDnsOperations
{
    private readonly INamecheapApi _api;

    public NamecheapDnsOperations(INamecheapApi api)
    {
        _api = api;
    }

    public Task<ValueResult<IReadOnlyList<RegistrarDnsRecord>, RegistrarRefusalReason>>
        GetDnsRecordsAsync(RegistrarDomainContext context, CancellationToken ct)
    {
        return NamecheapTargets.ValueAsync<IReadOnlyList<RegistrarDnsRecord>>(
            _api, context.Connection, context.Domain.Name,
            async (connection, domain) =>
            {
                NamecheapReply<NamecheapDnsZone> zone = await _api.GetHostsAsync(connection, domain, ct);
                if (zone.Failure is { } failure)
                {
                    return NamecheapOutcomes.ValueFailure<IReadOnlyList<RegistrarDnsRecord>>(failure);
                }

                NamecheapDnsZone value = zone.Require();
                // A zone that is not on Namecheap's DNS is refused as NotDelegated rather than
                // returned as an empty list, the same rule ModifyAsync applies before any write.
                return value.IsUsingOurDns
                    ? ValueResult<IReadOnlyList<RegistrarDnsRecord>,
                            RegistrarRefusalReason>.Done([.. value.Hosts
                                .Select(host => host.ToRecord()).OfType<RegistrarDnsRecord>()])
                    : NamecheapOutcomes.ValueRefused<IReadOnlyList<RegistrarDnsRecord>>(
                        RegistrarRefusalReason.NotDelegated);
            });
    }

    public Task<OperationResult<RegistrarRefusalReason>> AddDnsRecordAsync(
        RegistrarDnsRecordContext context, CancellationToken ct)
    {
        // Conversion happens before any API call, so a record that cannot be expressed as a
        // NamecheapDnsHost is refused without reading the zone.
        NamecheapDnsHost? host = NamecheapDnsHost.TryFrom(context.Record);
        if (host is null)
        {
            return Task.FromResult(NamecheapOutcomes.ActionRefused(
                RegistrarRefusalReason.UnsupportedRecord));
        }

        // The new host's IsMx flag is passed through as addsMx, and current.Edited receives it
        // when the zone is written.
        return ModifyAsync(context.Connection, context.Domain, host.IsMx, hosts =>
        {
            // Adding a record that already matches one in the zone writes nothing and reports
            // AlreadyDone, so repeating the same add is harmless.
            if (hosts.Any(existing => existing.Matches(context.Record)))
            {
                return OperationResult<RegistrarRefusalReason>.AlreadyDone();
            }

            hosts.Add(host);
            // Null tells ModifyAsync to write the edited list; the null-forgiving operator is
            // needed only because the delegate's return type is non-nullable.
            return null!;
        }, ct);
    }

    public Task<OperationResult<RegistrarRefusalReason>> UpdateDnsRecordAsync(
        RegistrarDnsRecordUpdateContext context, CancellationToken ct)
    {
        NamecheapDnsHost? updated = NamecheapDnsHost.TryFrom(context.Updated);
        if (updated is null)
        {
            return Task.FromResult(NamecheapOutcomes.ActionRefused(
                RegistrarRefusalReason.UnsupportedRecord));
        }

        return ModifyAsync(context.Connection, context.Domain, updated.IsMx, hosts =>
        {
            // FindIndex keeps the matched record's position, so the replacement stays in the same
            // place in the list; -1 means no host matches Current.
            int existing = hosts.FindIndex(host => host.Matches(context.Current));
            if (existing < 0)
            {
                // If Current is gone but some host already carries the updated content, the update
                // counts as already applied; otherwise the result is NotFound and nothing is
                // written.
                return hosts.Any(host => host.HasContentOf(context.Updated))
                    ? OperationResult<RegistrarRefusalReason>.AlreadyDone()
                    : OperationResult<RegistrarRefusalReason>.NotFound();
            }

            // "Already changed" means our own record already says what the
            // caller wants it to say.
            if (hosts[existing].HasContentOf(context.Updated))
            {
                return OperationResult<RegistrarRefusalReason>.AlreadyDone();
            }

            // Only this slot changes, and every other host goes back to setHosts exactly as it was
            // read.
            hosts[existing] = updated;
            return null!;
        }, ct);
    }

    public Task<OperationResult<RegistrarRefusalReason>> DeleteDnsRecordAsync(
        RegistrarDnsRecordRemovalContext context, CancellationToken ct)
    {
        // addsMx is false because a removal never adds an MX record. RemoveAll drops every
        // matching host, so duplicates go too; a count of 0 means nothing matched, which is
        // reported as AlreadyDone without a write.
        return ModifyAsync(context.Connection, context.Domain, addsMx: false, hosts =>
            hosts.RemoveAll(host => host.Matches(context.Record)) is not 0
                ? null!
                : OperationResult<RegistrarRefusalReason>.AlreadyDone(),
            ct);
    }

    public Task<OperationResult<RegistrarRefusalReason>> SetDnsManagementAsync(
        RegistrarFlagContext context, CancellationToken ct)
    {
        return NamecheapTargets.ActionAsync(_api, context.Connection, context.Domain.Name, async (connection, domain) =>
        {
            NamecheapReply<NamecheapDomainSummary> found = await _api.FindDomainAsync(connection, domain, ct);
            if (found.Failure is { } failure)
            {
                return NamecheapOutcomes.ActionFailure(failure);
            }

            // A reply with no failure but no summary is reported as NotFound.
            NamecheapDomainSummary? summary = found.Value;
            if (summary is null)
            {
                return OperationResult<RegistrarRefusalReason>.NotFound();
            }

            // Comparing IsOurDns with the requested flag makes both directions idempotent: asking
            // for the state the domain already has makes no API call.
            if (summary.IsOurDns == context.Enabled)
            {
                return OperationResult<RegistrarRefusalReason>.AlreadyDone();
            }

            // Switching off is not supported, rather than failed.
            return context.Enabled
                ? NamecheapOutcomes.ActionResult(await _api.UseDefaultNameserversAsync(connection, domain, ct))
                : OperationResult<RegistrarRefusalReason>.NotSupported();
        });
    }

    /// <summary>
    /// Reads the whole zone, lets <paramref name="change"/> edit a copy of
    /// it, and writes it back - every record that was not touched comes
    /// straight back. Answering null means "write it"; any other answer is
    /// returned without writing.
    /// </summary>
    private Task<OperationResult<RegistrarRefusalReason>> ModifyAsync(
        RegistrarConnection connection,
        RegistrarDomain domain,
        bool addsMx,
        Func<List<NamecheapDnsHost>, OperationResult<RegistrarRefusalReason>> change,
        CancellationToken ct)
    {
        return NamecheapTargets.ActionAsync(_api, connection, domain.Name, async (credentials, name) =>
        {
            NamecheapReply<NamecheapDnsZone> zone = await _api.GetHostsAsync(credentials, name, ct);
            if (zone.Failure is { } zoneFailure)
            {
                return NamecheapOutcomes.ActionFailure(zoneFailure);
            }

            NamecheapDnsZone current = zone.Require();
            if (!current.IsUsingOurDns)
            {
                return NamecheapOutcomes.ActionRefused(
                    RegistrarRefusalReason.NotDelegated);
            }

            // The change delegate edits this copy, so when it returns early, current.Hosts stays
            // exactly as it was read.
            List<NamecheapDnsHost> hosts = [.. current.Hosts];
            OperationResult<RegistrarRefusalReason>? outcome = change(hosts);
            if (outcome is not null)
            {
                return outcome;
            }

            // The whole zone, rebuilt by current.Edited from the edited list and addsMx, is sent
            // in a single setHosts call.
            return NamecheapOutcomes.ActionResult(await _api.SetHostsAsync(
                credentials, name, current.Edited(hosts, addsMx), ct));
        });
    }
}
