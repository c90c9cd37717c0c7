using System;

using Renrelia.Hostpanel.Plugins.Namecheap.Domain.Enums;

namespace Renrelia.Hostpanel.Plugins.Namecheap.Domain;

/// <summary>
///     An answer from Namecheap, still in Namecheap's own terms.
/// </summary>
/// <remarks>
///     Whether a reason stops a modification to the domain is decided by the adapter, which is the
///     part that knows.
/// </remarks>
/// <param name="Failure">The reason, or <see langword="null" /> when there is none.</param>
public sealed record NamecheapReply(NamecheapFailure? Failure)
{
    /// <summary>No reason for refusing; the request went through.</summary>
    public static NamecheapReply Accepted { get; } = new((NamecheapFailure?)null);

    /// <summary>An answer that could not be given.</summary>
    /// <param name="failure">The reason Namecheap gave.</param>
    public static NamecheapReply Refused(NamecheapFailure failure) => new(failure);
}

/// <summary>
///     An answer from Namecheap that has something to tell the central system about.
/// </summary>
/// <typeparam name="T">What is being answered about.</typeparam>
/// <param name="Failure">The reason, or <see langword="null" /> when there is none.</param>
/// <param name="Value">What is being answered about, or <see langword="null" /> when not.</param>
public sealed record NamecheapReply<T>(NamecheapFailure? Failure, T? Value)
    where T : class
{
    /// <summary>An answer that could be given, and what it was.</summary>
    /// <param name="value">What is being answered about.</param>
    public static NamecheapReply<T> Answered(T value) => new(null, value);

    /// <summary>An answer that could not be given, and what Namecheap said about it.</summary>
    /// <param name="failure">The reason Namecheap gave.</param>
    public static NamecheapReply<T> Refused(NamecheapFailure failure) => new(failure, null);

    /// <summary>
    ///     The answer's value, where the answer is promised to carry one.
    /// </summary>
    /// <exception cref="System.InvalidOperationException">
    ///     The answer carries no value.
    /// </exception>
    public T Require() => Value ?? throw new InvalidOperationException("The reply of Namecheap has no value.");
}
