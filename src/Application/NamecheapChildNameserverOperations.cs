/*
 * Maps the panel's create, update and delete of child nameservers onto a nameserver API. Every
 * operation goes through RunAsync. RunAsync checks that the domain exists in the account,
 * normalizes the host name and requires it to sit under that domain, and reduces the requested
 * addresses to one canonical IP string. Each operation then reads the host's current record before
 * writing. A request that has already taken effect therefore returns AlreadyDone instead of
 * writing again. Holds does the comparison, putting both addresses through IPAddress first so that
 * different spellings of the same IP compare equal.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Hostpanel.Sdk.Plugins.Enums;
using Hostpanel.Sdk.Plugins.Registrar;
using Hostpanel.Sdk.Plugins.Results;
using Renrelia.Hostpanel.Plugins.Namecheap.Application.Interfaces;
using Renrelia.Hostpanel.Plugins.Namecheap.Domain;
using Renrelia.Hostpanel.Plugins.Namecheap.Domain.Enums;
using Renrelia.Hostpanel.Plugins.Namecheap.Infrastructure.Configuration;

namespace Renrelia.Hostpanel.Plugins.Namecheap.Application;

/// <summary>Publishes the panel's child-nameserver bookings at Namecheap. Each host under the domain carries a single address: creating a host that already holds it, or deleting one Namecheap no longer knows, is already done; updating swaps the address Namecheap holds for the requested one.</summary>
internal sealed class NamecheapChildNameserverOperations
{
    /// <summary>
    /// Used only to confirm the domain is in the account; host records go through _servers.
    /// </summary>
    private readonly INamecheapApi _api;
    private readonly INamecheapNameserverApi _servers;

    public NamecheapChildNameserverOperations(INamecheapApi api, INamecheapNameserverApi servers)
    {
        _api = api;
        _servers = servers;
    }

    public Task<OperationResult<RegistrarRefusalReason>> CreateAsync(RegistrarChildNameserverContext context, CancellationToken ct) =>
        RunAsync(context.Connection, context.Domain, context.HostName, context.IpAddresses,
            async (connection, domain, hostName, address) =>
            {
                // A NotFound lookup means the host is free and falls through to creation; any
                // other failure ends the call.
                var current = await _servers.GetAsync(connection, domain, hostName, ct);

                if (current.Failure is { } failure && failure != NamecheapFailure.NotFound)
                {
                    return NamecheapOutcomes.ActionFailure(failure);
                }

                // An existing host that holds the same single address counts as success. An
                // existing host with any other address is refused, because create never
                // overwrites.
                if (current.Value is { } server)
                {
                    return Holds(server, address)
                        ? OperationResult<RegistrarRefusalReason>.AlreadyDone()
                        : NamecheapOutcomes.ActionRefused(RegistrarRefusalReason.Unsupported);
                }

                return NamecheapOutcomes.ActionResult(await _servers.CreateAsync(connection, domain, hostName, address, ct));
            }, ct);

    public Task<OperationResult<RegistrarRefusalReason>> UpdateAsync(RegistrarChildNameserverContext context, CancellationToken ct) =>
        RunAsync(context.Connection, context.Domain, context.HostName, context.IpAddresses,
            async (connection, domain, hostName, address) =>
            {
                // Any lookup failure, including NotFound, is returned, so update never creates a
                // missing host. The update call takes the old address, so the first address held
                // is passed. A host holding no address is treated as a malformed NsGetInfo reply
                // and throws.
                var current = await _servers.GetAsync(connection, domain, hostName, ct);

                return current.Failure is { } failure
                    ? NamecheapOutcomes.ActionFailure(failure)
                    : Holds(current.Require(), address)
                        ? OperationResult<RegistrarRefusalReason>.AlreadyDone()
                        : NamecheapOutcomes.ActionResult(await _servers.UpdateAsync(
                            connection,
                            domain,
                            hostName,
                            current.Require().Addresses.FirstOrDefault() ?? throw new NamecheapUnexpectedReplyException(NamecheapCommands.NsGetInfo),
                            address,
                            ct));
            }, ct);

    /// <summary>
    /// Passes null addresses, so RunAsync skips address checks and hands the lambda an empty
    /// string. A NotFound lookup means the host is already gone; delete runs only after a lookup
    /// that succeeds.
    /// </summary>
    public Task<OperationResult<RegistrarRefusalReason>> DeleteAsync(RegistrarChildNameserverRemovalContext context, CancellationToken ct) =>
        RunAsync(context.Connection, context.Domain, context.HostName, null,
            async (connection, domain, hostName, _) =>
                await _servers.GetAsync(connection, domain, hostName, ct) is { Failure: { } failure }
                    ? failure == NamecheapFailure.NotFound
                        ? OperationResult<RegistrarRefusalReason>.AlreadyDone()
                        : NamecheapOutcomes.ActionFailure(failure)
                    : NamecheapOutcomes.ActionResult(await _servers.DeleteAsync(connection, domain, hostName, ct)), ct);

    private Task<OperationResult<RegistrarRefusalReason>> RunAsync(
        RegistrarConnection connection,
        RegistrarDomain domain,
        string hostName,
        IReadOnlyList<string>? addresses,
        Func<NamecheapConnection, NamecheapDomainName, string, string, Task<OperationResult<RegistrarRefusalReason>>> run,
        CancellationToken ct) =>
        NamecheapTargets.ActionAsync(_api, connection, domain.Name, async (credentials, name) =>
        {
            // A failed lookup is mapped as a failure, while a lookup that succeeds but finds no
            // domain returns NotFound.
            var found = await _api.FindDomainAsync(credentials, name, ct);

            if (found.Failure is { } failure)
            {
                return NamecheapOutcomes.ActionFailure(failure);
            }

            if (found.Value is null)
            {
                return OperationResult<RegistrarRefusalReason>.NotFound();
            }

            // Example: " NS1.Example.com. " becomes "ns1.example.com", which passes the suffix
            // check for example.com. "example.com" on its own fails, because the suffix must start
            // with a dot.
            var host = hostName.Trim().TrimEnd('.').ToLowerInvariant();

            // A host the domain does not own is not one this registrar carries.
            if (!host.EndsWith("." + name.Full.ToLowerInvariant(), StringComparison.Ordinal))
            {
                return NamecheapOutcomes.ActionRefused(RegistrarRefusalReason.Unsupported);
            }

            // Namecheap holds one address for the host, or none at all.
            var address = string.Empty;

            // Null only for delete. Exactly one parseable address is accepted, and it is kept in
            // IPAddress's canonical form; for example, "::0001" becomes "::1", which matches the
            // form Holds derives from the stored address.
            if (addresses is not null)
            {
                if (addresses.Count != 1 || !IPAddress.TryParse(addresses[0].Trim(), out var ip))
                {
                    return NamecheapOutcomes.ActionRefused(RegistrarRefusalReason.Unsupported);
                }

                address = ip.ToString();
            }

            // The callback gets the resolved credentials, the parsed domain, the normalized host
            // and the canonical address, or an empty string on delete.
            return await run(credentials, name, host, address);
        });

    /// <summary>True once Namecheap holds exactly the requested address for the host.</summary>
    private static bool Holds(NamecheapChildNameserver server, string address) =>
        server.Addresses.Count == 1 && IPAddress.TryParse(server.Addresses[0], out var ip) && ip.ToString() == address;
}
