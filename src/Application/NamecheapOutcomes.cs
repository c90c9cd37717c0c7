/*
 * Converts Namecheap failure codes into the SDK's registrar results. ReasonOf is the single
 * mapping from NamecheapFailure to RegistrarRefusalReason. ValueFailure and ActionFailure build on
 * that mapping but pull NotFound out as its own result kind. ActionResult chooses between Done and
 * ActionFailure based on a reply. The Refused and NoAccess helpers skip the mapping and wrap a
 * reason the caller already holds, with generic variants for value-returning calls and plain ones
 * for actions.
 */
using Hostpanel.Sdk.Plugins.Enums;
using Hostpanel.Sdk.Plugins.Results;
using Renrelia.Hostpanel.Plugins.Namecheap.Domain;
using Renrelia.Hostpanel.Plugins.Namecheap.Domain.Enums;

namespace Renrelia.Hostpanel.Plugins.Namecheap.Application;

/// <summary>
/// Turns Namecheap API failures into the outcomes the registrar contracts describe: not
/// found, refusal, action result. A missing connection is reported as No Access.
/// </summary>
internal static class NamecheapOutcomes
{
    /// <summary>
    /// Each listed failure maps to the reason of the same name, except AccessDenied, which becomes
    /// NoAccess. Any other value, including an integer cast outside the enum, throws
    /// ArgumentOutOfRangeException, so callers must pass only a failure from this list.
    /// </summary>
    public static RegistrarRefusalReason ReasonOf(NamecheapFailure failure)
    {
        return failure switch
        {
            NamecheapFailure.NotFound => RegistrarRefusalReason.NotFound,
            NamecheapFailure.DomainUnavailable => RegistrarRefusalReason.DomainUnavailable,
            NamecheapFailure.TldNotSupported => RegistrarRefusalReason.TldNotSupported,
            NamecheapFailure.ContactInvalid => RegistrarRefusalReason.ContactInvalid,
            NamecheapFailure.NameserverInvalid => RegistrarRefusalReason.NameserverInvalid,
            NamecheapFailure.DnsRecordInvalid => RegistrarRefusalReason.DnsRecordInvalid,
            NamecheapFailure.AccessDenied => RegistrarRefusalReason.NoAccess,
            _ => throw new ArgumentOutOfRangeException(nameof(failure), failure, "Not a failure of Namecheap."),
        };
    }

    public static ValueResult<T, RegistrarRefusalReason> ValueFailure<T>(NamecheapFailure failure)
        where T : class
    {
        // NotFound is tested before ReasonOf is reached, so it yields a NotFound result instead of
        // Refused(NotFound). For example, DomainUnavailable gives Refused(DomainUnavailable) and
        // TldNotSupported gives Refused(TldNotSupported).
        return failure == NamecheapFailure.NotFound
            ? ValueResult<T, RegistrarRefusalReason>.NotFound()
            : ValueResult<T, RegistrarRefusalReason>.Refused(ReasonOf(failure));
    }

    public static ValueResult<T, RegistrarRefusalReason> ValueRefused<T>(RegistrarRefusalReason reason)
        where T : class
    {
        return ValueResult<T, RegistrarRefusalReason>.Refused(reason);
    }

    public static ValueResult<T, RegistrarRefusalReason> ValueNoAccess<T>()
        where T : class
    {
        return ValueRefused<T>(RegistrarRefusalReason.NoAccess);
    }

    public static OperationResult<RegistrarRefusalReason> ActionFailure(NamecheapFailure failure)
    {
        return failure == NamecheapFailure.NotFound
            ? OperationResult<RegistrarRefusalReason>.NotFound()
            : OperationResult<RegistrarRefusalReason>.Refused(ReasonOf(failure));
    }

    public static OperationResult<RegistrarRefusalReason> ActionRefused(RegistrarRefusalReason reason)
    {
        return OperationResult<RegistrarRefusalReason>.Refused(reason);
    }

    public static OperationResult<RegistrarRefusalReason> ActionNoAccess()
    {
        return ActionRefused(RegistrarRefusalReason.NoAccess);
    }

    public static OperationResult<RegistrarRefusalReason> ActionResult(NamecheapReply reply)
    {
        // The empty property pattern matches only a non-null Failure and binds it. A reply whose
        // Failure is null counts as success and returns Done.
        if (reply.Failure is not { } failure)
        {
            return OperationResult<RegistrarRefusalReason>.Done();
        }

        return ActionFailure(failure);
    }
}
