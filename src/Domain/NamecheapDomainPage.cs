using System.Collections.Generic;

namespace Renrelia.Hostpanel.Plugins.Namecheap.Domain;

/// <summary>
///     One page of Namecheap's listing, with the knowledge of whether it was the last.
/// </summary>
/// <remarks>
///     Namecheap pages by count rather than by cursor: a request carries a page and a count.
/// </remarks>
/// <param name="Items">The domains on this page.</param>
/// <param name="IsLast">Whether this page is the last.</param>
public sealed record NamecheapDomainPage(IReadOnlyList<NamecheapDomainSummary> Items, bool IsLast);
