namespace Renrelia.Hostpanel.Plugins.Namecheap.Domain;

/// <summary>
///     Namecheap's own bounds on what it accepts.
/// </summary>
public static class NamecheapLimits
{
    /// <summary>The fewest years a <c>namecheap.domains.create</c> accepts.</summary>
    public const int MinYears = 1;

    /// <summary>The most years a <c>namecheap.domains.create</c> accepts.</summary>
    public const int MaxYears = 10;

    /// <summary>
    ///     Years requested of a transfer. Always one.
    /// </summary>
    public const int TransferYears = 1;

    /// <summary>Whether Namecheap will register or buy for a number of years.</summary>
    public static bool IsValidYears(int years) => years is >= MinYears and <= MaxYears;
}
