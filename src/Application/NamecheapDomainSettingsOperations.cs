/*
 * Implements registrar domain-setting operations (registrar lock, outgoing transfer, WHOIS
 * privacy, contacts and nameservers) on top of the injected INamecheapApi. Each public method
 * passes the connection and domain name to NamecheapTargets.ActionAsync or ValueAsync together
 * with a callback that takes a connection and a domain. Inside the callbacks, failed API replies
 * are turned into results through NamecheapOutcomes, which ends the callback before any later
 * call. Most write operations read the current state first and return AlreadyDone when it already
 * matches the request, so the write call is skipped.
 */
using Hostpanel.Sdk.Plugins.Enums;
using Hostpanel.Sdk.Plugins.Registrar;
using Hostpanel.Sdk.Plugins.Results;
using Renrelia.Hostpanel.Plugins.Namecheap.Application;
using Renrelia.Hostpanel.Plugins.Namecheap.Application.Interfaces;
using Renrelia.Hostpanel.Plugins.Namecheap.Domain;
using Renrelia.Hostpanel.Plugins.Namecheap.Domain.Enums;

namespace Renrelia.Hostpanel.Plugins.Namecheap.Application;

internal sealed class NamecheapDomainSettingsOperations(INamecheapApi api)
{
    public Task<OperationResult<RegistrarRefusalReason>> SetRegistrarLockAsync(
        RegistrarFlagContext context,
        CancellationToken ct) => SetLockAsync(context.Connection, context.Domain, context.Enabled, ct);

    /// <summary>
    /// Outgoing transfer is carried out only as unlocking the domain, through the same path as
    /// SetRegistrarLockAsync, so a domain that is already unlocked reports AlreadyDone.
    /// </summary>
    public Task<OperationResult<RegistrarRefusalReason>> InitiateOutgoingTransferAsync(
        RegistrarDomainContext context,
        CancellationToken ct) => SetLockAsync(context.Connection, context.Domain, locked: false, ct);

    public Task<OperationResult<RegistrarRefusalReason>> SetWhoisPrivacyAsync(
        RegistrarFlagContext context,
        CancellationToken ct) => NamecheapTargets.ActionAsync(api, context.Connection, context.Domain.Name, async (connection, domain) =>
        {
            var info = await api.GetDomainInfoAsync(connection, domain, ct);
            if (info.Failure is { } failure) return NamecheapOutcomes.ActionFailure(failure);
            var details = info.Require();
            // Compares the requested flag with the current state. For example, Enabled true with
            // Privacy Enabled gives true == true, so nothing is sent.
            if (context.Enabled == (details.Privacy == NamecheapPrivacy.Enabled))
                return OperationResult<RegistrarRefusalReason>.AlreadyDone();
            var privacyId = details.PrivacyId;
            // With no privacy id there is nothing to toggle, so the request is refused as
            // Unsupported.
            if (privacyId is null) return NamecheapOutcomes.ActionRefused(RegistrarRefusalReason.Unsupported);
            string? email = null;
            // A contact email is fetched only when enabling privacy. When disabling, email stays
            // null and is sent as null.
            if (context.Enabled)
            {
                var contactReply = await api.GetContactAsync(connection, domain, ct);
                if (contactReply.Failure is { } contactFailure) return NamecheapOutcomes.ActionFailure(contactFailure);
                email = contactReply.Value?.Email;
                // A missing contact or a blank email refuses the request instead of enabling
                // privacy without an address.
                if (string.IsNullOrWhiteSpace(email)) return NamecheapOutcomes.ActionRefused(RegistrarRefusalReason.MissingContactInfo);
            }
            return NamecheapOutcomes.ActionResult(await api.SetPrivacyAsync(connection, privacyId, context.Enabled, email, ct));
        });

    public Task<ValueResult<RegistrarContact, RegistrarRefusalReason>> GetContactAsync(
        RegistrarDomainContext context,
        CancellationToken ct) => NamecheapTargets.ValueAsync(api, context.Connection, context.Domain.Name, async (connection, domain) =>
        {
            var reply = await api.GetContactAsync(connection, domain, ct);
            if (reply.Failure is { } failure) return NamecheapOutcomes.ValueFailure<RegistrarContact>(failure);
            var contact = reply.Value;
            // A reply with no failure and no contact maps to NotFound rather than Done.
            return contact is not null ? ValueResult<RegistrarContact, RegistrarRefusalReason>.Done(contact) : ValueResult<RegistrarContact, RegistrarRefusalReason>.NotFound();
        });

    public Task<OperationResult<RegistrarRefusalReason>> SetContactAsync(
        RegistrarContactContext context,
        CancellationToken ct) => NamecheapTargets.ActionAsync(api, context.Connection, context.Domain.Name, async (connection, domain) =>
        {
            // Extended attributes are checked before any API call, so unsendable attributes are
            // refused without contacting the registrar.
            if (!NamecheapExtendedAttributes.AreSendable(context.ExtendedAttributes))
                return NamecheapOutcomes.ActionRefused(RegistrarRefusalReason.Unsupported);
            var contacts = NamecheapContactSet.From(context.Contact, context.RoleContacts);
            if (!contacts.IsComplete()) return NamecheapOutcomes.ActionRefused(RegistrarRefusalReason.MissingContactInfo);
            var current = await api.GetContactAsync(connection, domain, ct);
            if (current.Failure is { } currentFailure) return NamecheapOutcomes.ActionFailure(currentFailure);
            // The unchanged-contact shortcut applies only to a registrant-only set. With role
            // contacts present, the write is sent even when the registrant already matches.
            if (contacts.IsRegistrantOnly())
            {
                if (current.Value is not null && NamecheapContacts.AreSame(current.Value, context.Contact))
                    return OperationResult<RegistrarRefusalReason>.AlreadyDone();
            }
            return NamecheapOutcomes.ActionResult(await api.SetContactAsync(connection, domain, contacts, ct));
        });

    public Task<OperationResult<RegistrarRefusalReason>> SetNameserversAsync(
        RegistrarNameserversContext context,
        CancellationToken ct) => NamecheapTargets.ActionAsync(api, context.Connection, context.Domain.Name, async (connection, domain) =>
        {
            // Each entry is trimmed, so a whitespace-only entry becomes empty and the request is
            // refused, as is an empty list.
            var wanted = context.Nameservers.Select(server => server.Trim()).ToList();
            if (wanted.Count == 0 || wanted.Any(string.IsNullOrEmpty))
                return NamecheapOutcomes.ActionRefused(RegistrarRefusalReason.MissingNameservers);
            var current = await api.GetNameserversAsync(connection, domain, ct);
            if (current.Failure is { } failure) return NamecheapOutcomes.ActionFailure(failure);
            // The comparison ignores case but not order. Wanted ["ns1.a.com","ns2.a.com"] against
            // current ["NS1.A.COM","NS2.A.COM"] is AlreadyDone, while the same servers in reverse
            // order cause a write.
            if (current.Require().SequenceEqual(wanted, StringComparer.OrdinalIgnoreCase))
                return OperationResult<RegistrarRefusalReason>.AlreadyDone();
            return NamecheapOutcomes.ActionResult(await api.SetNameserversAsync(connection, domain, wanted, ct));
        });

    /// <summary>
    /// Shared by lock and transfer. It looks the domain up to read its lock state before changing
    /// anything.
    /// </summary>
    private Task<OperationResult<RegistrarRefusalReason>> SetLockAsync(
        RegistrarConnection connection,
        RegistrarDomain domain,
        bool locked,
        CancellationToken ct) => NamecheapTargets.ActionAsync(api, connection, domain.Name, async (credentials, name) =>
        {
            var found = await api.FindDomainAsync(credentials, name, ct);
            if (found.Failure is { } failure) return NamecheapOutcomes.ActionFailure(failure);
            // A lookup that succeeds but finds no domain returns NotFound and never calls
            // SetRegistrarLockAsync.
            if (found.Value is not { } summary) return OperationResult<RegistrarRefusalReason>.NotFound();
            if (summary.IsLocked == locked) return OperationResult<RegistrarRefusalReason>.AlreadyDone();
            return NamecheapOutcomes.ActionResult(await api.SetRegistrarLockAsync(credentials, name, locked, ct));
        });
}
