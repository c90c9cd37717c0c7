namespace Renrelia.Hostpanel.Plugins.Namecheap.Infrastructure.Configuration;

/// <summary>
/// How much of a reply this module will read, and how long it will wait.
/// </summary>
/// <remarks>
/// Fixed rather than configured.
/// </remarks>
internal static class NamecheapResponseLimit
{
    /// <summary>
    /// A 32 MiB cap on the size of a reply.
    /// </summary>
    public const int Max = 32 * 1024 * 1024;

    /// <summary>
    /// How long, counting waiting to be read as well as reading.
    /// </summary>
    public static readonly TimeSpan Deadline = TimeSpan.FromSeconds(60);
}
