/*
 * Pages count from 1, and 20 pages of 100 cap a full listing at 2,000 entries.
 */
namespace Renrelia.Hostpanel.Plugins.Namecheap.Infrastructure.Configuration;

// Paging parameters and the enumeration-ceiling value.
internal static class NamecheapPaging
{
    public const int FirstPage = 1;
    public const int ListPageSize = 100;
    public const int CountPageSize = 10;
    public const int MaxListPages = 20;
}
