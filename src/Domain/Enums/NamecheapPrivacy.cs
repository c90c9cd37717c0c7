/*
 * Domain privacy states, starting at 1 so that default 0 is none.
 */
namespace Renrelia.Hostpanel.Plugins.Namecheap.Domain.Enums;

public enum NamecheapPrivacy
{
    NotPresent = 1,
    Disabled = 2,
    Enabled = 3
}
