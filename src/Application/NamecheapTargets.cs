using Hostpanel.Sdk.Base;
using Hostpanel.Sdk.Plugins.Results;
using Hostpanel.Sdk.Plugins.Registrar;
using Hostpanel.Sdk.Plugins.Enums;
using Renrelia.Hostpanel.Plugins.Namecheap.Application.Interfaces;
using Renrelia.Hostpanel.Plugins.Namecheap.Domain;

namespace Renrelia.Hostpanel.Plugins.Namecheap.Application;

/// <summary>
/// Resolves the two halves every per-domain operation shares: the connection settings
/// and the parsed "name.tld" identifier. A missing connection is No Access; an
/// identifier that is not a "name.tld" split was never from this registrar, so it
/// is reported as not found.
/// </summary>
internal static class NamecheapTargets
{
    /// <summary>
    /// Credentials are resolved before the name is split. A missing connection is therefore No
    /// Access even when the identifier is malformed too. run is called only when both succeed.
    /// </summary>
    public static Task<OperationResult<RegistrarRefusalReason>> ActionAsync(
        INamecheapApi api,
        RegistrarConnection connection,
        string domainName,
        Func<NamecheapConnection, NamecheapDomainName, Task<OperationResult<RegistrarRefusalReason>>> run)
    {
        var credentials = api.Resolve(connection);
        if (credentials is null)
        {
            return Task.FromResult(NamecheapOutcomes.ActionNoAccess());
        }

        var name = NamecheapDomainName.TrySplit(domainName);
        if (name is null)
        {
            return Task.FromResult(OperationResult<RegistrarRefusalReason>.NotFound());
        }

        return run(credentials, name);
    }

    public static Task<ValueResult<T, RegistrarRefusalReason>> ValueAsync<T>(
        INamecheapApi api,
        RegistrarConnection connection,
        string domainName,
        Func<NamecheapConnection, NamecheapDomainName, Task<ValueResult<T, RegistrarRefusalReason>>> run)
        where T : class
    {
        // A bad identifier is not found by default.
        return ValueAsync(api, connection, domainName, ValueResult<T, RegistrarRefusalReason>.NotFound, run);
    }

    /// <summary>
    /// Lets the caller choose the result for an identifier that does not split, for example a
    /// refusal instead of not found. whenNotAName is called only in that case.
    /// </summary>
    public static Task<ValueResult<T, RegistrarRefusalReason>> ValueAsync<T>(
        INamecheapApi api,
        RegistrarConnection connection,
        string domainName,
        Func<ValueResult<T, RegistrarRefusalReason>> whenNotAName,
        Func<NamecheapConnection, NamecheapDomainName, Task<ValueResult<T, RegistrarRefusalReason>>> run)
        where T : class
    {
        var credentials = api.Resolve(connection);
        if (credentials is null)
        {
            return Task.FromResult(NamecheapOutcomes.ValueNoAccess<T>());
        }

        var name = NamecheapDomainName.TrySplit(domainName);
        if (name is null)
        {
            return Task.FromResult(whenNotAName());
        }

        return run(credentials, name);
    }

    /// <summary>
    /// The value the API's ownership checks need: the registrar-side reference when the
    /// caller has one, the name followed by its TLD otherwise.
    /// </summary>
    public static string ReferenceOf(RegistrarDomain domain, NamecheapDomainName name)
    {
        // A null, empty or whitespace-only RegistrarRef counts as absent, and the parsed name is
        // used instead.
        return string.IsNullOrWhiteSpace(domain.RegistrarRef) ? name.Full : domain.RegistrarRef;
    }
}
