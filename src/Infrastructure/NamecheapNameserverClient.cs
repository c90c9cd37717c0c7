/*
 * Routes Namecheap's four child-nameserver commands through one NamecheapCommandRunner. GetAsync
 * runs a query whose reader is bound to the requested host name. CreateAsync, UpdateAsync and
 * DeleteAsync run changes that succeed only when the named result element's attribute, named by
 * NamecheapResults.Success, reads as true. Every call builds its form with NamecheapForms and is
 * posted by the runner's sender, and NamecheapAnswers classifies any error number in the answer: a
 * listed one comes back as a refused reply, while an unlisted one or an unconfirmed change throws
 * NamecheapUnexpectedReplyException.
 */
using System.Threading;
using System.Threading.Tasks;
using Hostpanel.Sdk.Plugins.Provisioning;
using Renrelia.Hostpanel.Plugins.Namecheap.Application.Interfaces;
using Renrelia.Hostpanel.Plugins.Namecheap.Domain;
using Renrelia.Hostpanel.Plugins.Namecheap.Infrastructure.Configuration;
using Renrelia.Hostpanel.Plugins.Namecheap.Infrastructure.Wire;
using Renrelia.Hostpanel.Plugins.Namecheap.Infrastructure.Xml;
using Microsoft.Extensions.Logging;

namespace Renrelia.Hostpanel.Plugins.Namecheap.Infrastructure;

/// <summary>Carries out Namecheap's four commands for a host's own name servers through one request sender and one command-runner.</summary>
internal sealed class NamecheapNameserverClient : INamecheapNameserverApi {
    /// <summary>
    /// The runner is the client's only state; it is built once and shared by all four calls.
    /// </summary>
    private readonly NamecheapCommandRunner _runner;

    /// <summary>Creates the nameserver client over a transport that hands out HTTP clients and a logger for the refusals the rule reads.</summary>
    public NamecheapNameserverClient(IPanelTransport transport, ILogger logger) {
        // The sender and the answer rule are built here rather than injected, so each client has
        // its own sender, and the logger given here is the one refusals are written to.
        _runner = new NamecheapCommandRunner(new NamecheapRequestSender(transport), new NamecheapAnswers(logger));
    }

    /// <inheritdoc />
    public Task<NamecheapReply<NamecheapChildNameserver>> GetAsync(NamecheapConnection connection, NamecheapDomainName domain, string hostName, CancellationToken ct) => _runner.QueryAsync(connection, NamecheapCommands.NsGetInfo, NamecheapForms.ChildNameserver(domain, hostName), response => NamecheapNameserverReader.ReadInfo(response, hostName, NamecheapCommands.NsGetInfo), ct);

    /// <inheritdoc />
    public Task<NamecheapReply> CreateAsync(NamecheapConnection connection, NamecheapDomainName domain, string hostName, string address, CancellationToken ct) => _runner.ChangeAsync(connection, NamecheapCommands.NsCreate, NamecheapForms.ChildNameserverCreate(domain, hostName, address), NamecheapResults.NsCreate, NamecheapResults.Success, ct);

    /// <inheritdoc />
    public Task<NamecheapReply> UpdateAsync(NamecheapConnection connection, NamecheapDomainName domain, string hostName, string oldAddress, string address, CancellationToken ct) => _runner.ChangeAsync(connection, NamecheapCommands.NsUpdate, NamecheapForms.ChildNameserverUpdate(domain, hostName, oldAddress, address), NamecheapResults.NsUpdate, NamecheapResults.Success, ct);

    /// <inheritdoc />
    public Task<NamecheapReply> DeleteAsync(NamecheapConnection connection, NamecheapDomainName domain, string hostName, CancellationToken ct) => _runner.ChangeAsync(connection, NamecheapCommands.NsDelete, NamecheapForms.ChildNameserver(domain, hostName), NamecheapResults.NsDelete, NamecheapResults.Success, ct);
}
