namespace Renrelia.Hostpanel.Plugins.Namecheap.Domain.Enums;

// Transfer list-type filter.
public enum NamecheapTransferStatus
{
    /// <summary>
    /// Starts at 1, so a default value of 0 is neither filter.
    /// </summary>
    InProgress = 1,
    Cancelled = 2
}
