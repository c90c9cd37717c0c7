namespace Renrelia.Hostpanel.Plugins.Namecheap.Domain;

/// <summary>
/// A hostname under a registered domain, and the address(es) it resolves to.
/// </summary>
/// <param name="HostName">The child nameserver's hostname.</param>
/// <param name="Addresses">The glue addresses, in the order they are given.</param>
public sealed record NamecheapChildNameserver(string HostName, IReadOnlyList<string> Addresses);
