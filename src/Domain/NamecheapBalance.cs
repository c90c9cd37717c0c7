namespace Renrelia.Hostpanel.Plugins.Namecheap.Domain;

/// <summary>
/// What an account would have to spend on a registration or a renewal.
/// </summary>
/// <param name="Currency">The account's currency, e.g. <c>USD</c>.</param>
/// <param name="Available">The balance left once pending orders are taken out.</param>
public sealed record NamecheapBalance(string Currency, decimal Available);
