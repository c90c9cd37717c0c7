namespace Renrelia.Hostpanel.Plugins.Namecheap.Infrastructure.Xml;

/// <summary>One page of an entry list plus the total across every page.</summary>
internal sealed record NamecheapPage<T>(IReadOnlyList<T> Items, int? TotalItems);
