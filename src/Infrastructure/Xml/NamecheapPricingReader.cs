/*
 * Builds one pricing row per TLD from the pricing reply, reading only the product type named
 * "domains" and its register, transfer and renew categories. Read routes each category's products
 * to one of three tables, and ReadProduct fills them and records a single currency per TLD. The
 * currency map doubles as the list of TLDs seen, so the output holds each TLD with at least one
 * usable yearly price, sorted ordinally. A malformed duration, amount or currency throws and
 * discards the whole result.
 */
using System.Globalization;
using System.Xml.Linq;
using Hostpanel.Sdk.Plugins.Registrar;
using Renrelia.Hostpanel.Plugins.Namecheap.Domain;
using Renrelia.Hostpanel.Plugins.Namecheap.Infrastructure.Configuration;

namespace Renrelia.Hostpanel.Plugins.Namecheap.Infrastructure.Xml;

/// <summary>
/// Reads the pricing reply body: the yearly domain tariff per TLD for
/// registration, transfer and renewal.
/// </summary>
internal static class NamecheapPricingReader
{
    private const string PricingResult = "UserGetPricingResult";
    private const string DomainProductType = "domains";
    private const string RegisterCategory = "register";
    private const string TransferCategory = "transfer";
    private const string RenewCategory = "renew";
    private const string ProductTypeName = "ProductType";
    private const string ProductCategoryName = "ProductCategory";
    private const string ProductName = "Product";
    private const string PriceName = "Price";
    private const string YearDuration = "YEAR";

    public static IReadOnlyList<RegistrarTldPricing> Read(XElement response, string command)
    {
        var result = response.Child(PricingResult)
            ?? throw new NamecheapUnexpectedReplyException(command);
        // Keys are normalized TLDs. A key is added only once a yearly price row for that TLD has
        // been read.
        var currencies = new Dictionary<string, string>(StringComparer.Ordinal);
        // Each category table maps TLD, then period in years, to the total price for that period.
        var register = new Dictionary<string, Dictionary<int, decimal>>(StringComparer.Ordinal);
        var transfer = new Dictionary<string, Dictionary<int, decimal>>(StringComparer.Ordinal);
        var renew = new Dictionary<string, Dictionary<int, decimal>>(StringComparer.Ordinal);
        foreach (var productType in result.Children(ProductTypeName)
                     .Where(entry => string.Equals(entry.Attr(NamecheapAttributes.Name), DomainProductType, StringComparison.OrdinalIgnoreCase)))
        {
            foreach (var category in productType.Children(ProductCategoryName))
            {
                // An unknown or missing category name gives null, and that category is skipped.
                var target = TargetOf(category.Attr(NamecheapAttributes.Name), register, transfer, renew);
                if (target is null)
                {
                    continue;
                }
                foreach (var product in category.Children(ProductName))
                {
                    ReadProduct(product, target, currencies, command);
                }
            }
        }
        // A TLD priced in one category only still gets a row, with empty
        // periods for the other categories.
        return currencies.Keys.OrderBy(tld => tld, StringComparer.Ordinal)
            .Select(tld => new RegistrarTldPricing(
                tld,
                currencies[tld],
                PeriodsOf(register, tld),
                PeriodsOf(transfer, tld),
                PeriodsOf(renew, tld)))
            .ToList();
    }

    /// <summary>
    /// A TLD absent from a category gets a new empty dictionary.
    /// </summary>
    private static IReadOnlyDictionary<int, decimal> PeriodsOf(
        Dictionary<string, Dictionary<int, decimal>> table,
        string tld) =>
        table.TryGetValue(tld, out var periods) ? periods : new Dictionary<int, decimal>();

    /// <summary>
    /// Matching trims and lower-cases first, so " Register " selects the register table.
    /// </summary>
    private static Dictionary<string, Dictionary<int, decimal>>? TargetOf(
        string? category,
        Dictionary<string, Dictionary<int, decimal>> register,
        Dictionary<string, Dictionary<int, decimal>> transfer,
        Dictionary<string, Dictionary<int, decimal>> renew) => category?.Trim().ToLowerInvariant() switch
    {
        RegisterCategory => register,
        TransferCategory => transfer,
        RenewCategory => renew,
        _ => null,
    };

    private static void ReadProduct(
        XElement product,
        Dictionary<string, Dictionary<int, decimal>> target,
        Dictionary<string, string> currencies,
        string command)
    {
        // Normalizes the name so ".COM", " com" and "com" share one key. A blank name, or one made
        // only of dots, becomes empty and the product is skipped.
        var tld = product.Attr(NamecheapAttributes.Name)?.Trim().TrimStart('.').ToLowerInvariant();
        if (string.IsNullOrEmpty(tld))
        {
            return;
        }
        foreach (var price in product.Children(PriceName))
        {
            var amount = price.Attr(NamecheapAttributes.Price);
            // Only the yearly tariff is read.
            if (!string.Equals(price.Attr(NamecheapAttributes.DurationType), YearDuration, StringComparison.OrdinalIgnoreCase)
                || string.IsNullOrWhiteSpace(amount))
            {
                continue;
            }
            // A yearly price with a missing or non-integer Duration throws rather than being
            // skipped.
            var years = NamecheapXml.ToInt(price.Attr(NamecheapAttributes.Duration))
                ?? throw new NamecheapUnexpectedReplyException(command);
            // The announced tariff is the per-year rate, so the surcharge is
            // spread across its period with the price itself.
            var unit = ReadAmount(amount, command);
            var extra = price.Attr(NamecheapAttributes.AdditionalCost) is { Length: > 0 } additional
                ? ReadAmount(additional, command)
                : 0m;
            var currency = price.Attr(NamecheapAttributes.Currency)?.Trim().ToUpperInvariant();
            // A TLD must carry one currency across every price row in all three categories.
            // Currencies are compared after upper-casing, so "usd" and "USD" agree, while "USD"
            // followed by "EUR" throws.
            if (string.IsNullOrEmpty(currency)
                || (currencies.TryGetValue(tld, out var seen) && seen != currency))
            {
                throw new NamecheapUnexpectedReplyException(command);
            }
            currencies[tld] = currency;
            var periods = target.TryGetValue(tld, out var table)
                ? table
                : target[tld] = new Dictionary<int, decimal>();
            // Stores the total for the whole period: Duration 2, Price 10.00 and AdditionalCost
            // 0.18 give 2 × 10.18 = 20.36. A later row with the same years in the same category
            // overwrites the earlier one.
            periods[years] = years * (unit + extra);
        }
    }

    /// <summary>
    /// NumberStyles.Number accepts thousands separators and a sign, so "1,200.50" reads as 1200.50.
    /// Text that still fails to parse throws.
    /// </summary>
    private static decimal ReadAmount(string text, string command) =>
        decimal.TryParse(text, NumberStyles.Number, CultureInfo.InvariantCulture, out var amount)
            ? amount
            : throw new NamecheapUnexpectedReplyException(command);
}
