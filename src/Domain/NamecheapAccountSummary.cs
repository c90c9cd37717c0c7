namespace Renrelia.Hostpanel.Plugins.Namecheap.Domain;

/// <summary>
/// A view of the account behind a connection.
/// </summary>
/// <param name="DomainCount">How many domains getList says this account has.</param>
public sealed record NamecheapAccountSummary(int DomainCount);
