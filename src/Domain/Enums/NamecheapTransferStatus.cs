namespace Renrelia.Hostpanel.Plugins.Namecheap.Domain.Enums;

/// <summary>
/// Transfer list-type filter. Starts at 1, so a default value of 0 is neither filter.
/// </summary>
public enum NamecheapTransferStatus
{
    InProgress = 1,
    Cancelled = 2
}
