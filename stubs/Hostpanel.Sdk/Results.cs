// Stand-in for the hosting panel's plugin SDK: not the panel's code, only what the Namecheap plugin uses.
namespace Hostpanel.Sdk.Plugins.Results;

/// <summary>Which way a plugin call ended.</summary>
public enum ResultOutcome
{
    Done,
    AlreadyDone,
    NotFound,
    Refused,
    NotSupported,
}

/// <summary>The end of a call that changes something and answers no value.</summary>
public sealed record OperationResult<TReason>(ResultOutcome Outcome, TReason? Reason = null)
    where TReason : struct, Enum
{
    public static OperationResult<TReason> Done() => new(ResultOutcome.Done);

    public static OperationResult<TReason> AlreadyDone() => new(ResultOutcome.AlreadyDone);

    public static OperationResult<TReason> NotFound() => new(ResultOutcome.NotFound);

    public static OperationResult<TReason> Refused(TReason reason) => new(ResultOutcome.Refused, reason);

    public static OperationResult<TReason> NotSupported() => new(ResultOutcome.NotSupported);
}

/// <summary>The end of a call that answers a value when it is done.</summary>
public sealed record ValueResult<T, TReason>(ResultOutcome Outcome, T? Value = default, TReason? Reason = null)
    where TReason : struct, Enum
{
    public static ValueResult<T, TReason> Done(T value) => new(ResultOutcome.Done, value);

    public static ValueResult<T, TReason> NotFound() => new(ResultOutcome.NotFound);

    public static ValueResult<T, TReason> Refused(TReason reason) => new(ResultOutcome.Refused, default, reason);

    public static ValueResult<T, TReason> NotSupported() => new(ResultOutcome.NotSupported);
}
