using Hostpanel.Sdk.Plugins.Enums;
using Hostpanel.Sdk.Plugins.Registrar;
using Hostpanel.Sdk.Plugins.Results;
using Renrelia.Hostpanel.Plugins.Namecheap.Application.Interfaces;
using Renrelia.Hostpanel.Plugins.Namecheap.Domain;

namespace Renrelia.Hostpanel.Plugins.Namecheap.Application;

/// <summary>
/// Email forwarding rules are read, edited and written back as one complete list.
/// </summary>
internal sealed class NamecheapEmailForwardingOperations(INamecheapApi api)
{
    public Task<OperationResult<RegistrarRefusalReason>> SetEmailForwardingAsync(
        RegistrarFlagContext context,
        CancellationToken ct)
    {
        // Disabling clears every rule. Enabling writes nothing: it reports AlreadyDone when the
        // domain is on the registrar's DNS, and Unsupported otherwise.
        if (!context.Enabled) return ModifyAsync(context.Connection, context.Domain, rules =>
        {
            if (rules.Count == 0) return OperationResult<RegistrarRefusalReason>.AlreadyDone();
            rules.Clear();
            return null;
        }, ct);

        return NamecheapTargets.ActionAsync(api, context.Connection, context.Domain.Name, async (connection, domain) =>
        {
            var found = await api.FindDomainAsync(connection, domain, ct);
            if (found.Failure is { } failure) return NamecheapOutcomes.ActionFailure(failure);
            if (found.Value is not { } summary) return OperationResult<RegistrarRefusalReason>.NotFound();
            return summary.IsOurDns ? OperationResult<RegistrarRefusalReason>.AlreadyDone() : NamecheapOutcomes.ActionRefused(RegistrarRefusalReason.Unsupported);
        });
    }

    public Task<OperationResult<RegistrarRefusalReason>> AddEmailForwardingRuleAsync(
        RegistrarEmailForwardingRuleContext context,
        CancellationToken ct) => ModifyAsync(context.Connection, context.Domain, rules =>
    {
        // Adding a rule for a source that already exists replaces that rule's destination instead
        // of adding a second rule, so this behaves as an upsert.
        var index = rules.FindIndex(rule => rule.IsFor(context.Rule.Source));
        if (index >= 0 && rules[index].SendsTo(context.Rule.Destination))
            return OperationResult<RegistrarRefusalReason>.AlreadyDone();
        var destination = context.Rule.Destination.Trim();
        if (index >= 0) rules[index] = rules[index] with { ForwardTo = destination };
        else
        {
            var mailbox = NamecheapEmailForward.MailboxOf(context.Rule.Source);
            rules.Add(new NamecheapEmailForward(mailbox, destination));
        }
        return null;
    }, ct);

    public Task<OperationResult<RegistrarRefusalReason>> UpdateEmailForwardingRuleAsync(
        RegistrarEmailForwardingRuleContext context,
        CancellationToken ct) => ModifyAsync(context.Connection, context.Domain, rules =>
    {
        var index = rules.FindIndex(rule => rule.IsFor(context.Rule.Source));
        if (index < 0) return OperationResult<RegistrarRefusalReason>.NotFound();
        if (rules[index].SendsTo(context.Rule.Destination)) return OperationResult<RegistrarRefusalReason>.AlreadyDone();
        rules[index] = rules[index] with { ForwardTo = context.Rule.Destination.Trim() };
        return null;
    }, ct);

    public Task<OperationResult<RegistrarRefusalReason>> DeleteEmailForwardingRuleAsync(
        RegistrarEmailForwardingRemovalContext context,
        CancellationToken ct) => ModifyAsync(context.Connection, context.Domain, rules =>
    {
        // Deleting a rule that is not there counts as done, whereas updating a missing rule
        // returns NotFound.
        if (rules.RemoveAll(rule => rule.IsFor(context.Source)) == 0)
            return OperationResult<RegistrarRefusalReason>.AlreadyDone();
        return null;
    }, ct);

    /// <summary>
    /// The change callback edits the list in place. A non-null result stops the operation without
    /// writing, and null means the whole edited list is sent back. Rules are only touched while the
    /// domain uses the registrar's own DNS; otherwise the request is refused as Unsupported.
    /// </summary>
    private Task<OperationResult<RegistrarRefusalReason>> ModifyAsync(
        RegistrarConnection connection,
        RegistrarDomain domain,
        Func<List<NamecheapEmailForward>, OperationResult<RegistrarRefusalReason>?> change,
        CancellationToken ct) => NamecheapTargets.ActionAsync(api, connection, domain.Name, async (credentials, name) =>
    {
        var found = await api.FindDomainAsync(credentials, name, ct);
        if (found.Failure is { } failure) return NamecheapOutcomes.ActionFailure(failure);
        if (found.Value is not { } summary) return OperationResult<RegistrarRefusalReason>.NotFound();
        if (!summary.IsOurDns) return NamecheapOutcomes.ActionRefused(RegistrarRefusalReason.Unsupported);

        var forwards = await api.GetEmailForwardsAsync(credentials, name, ct);
        if (forwards.Failure is { } forwardsFailure) return NamecheapOutcomes.ActionFailure(forwardsFailure);
        // The rules are copied into a list here so the change callback can mutate them.
        var rules = forwards.Require().ToList();
        if (change(rules) is { } outcome) return outcome;
        return NamecheapOutcomes.ActionResult(await api.SetEmailForwardsAsync(credentials, name, rules, ct));
    });
}
