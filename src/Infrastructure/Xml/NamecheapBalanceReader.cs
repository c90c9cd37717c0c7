using System;
using System.Globalization;
using System.Xml.Linq;
using Renrelia.Hostpanel.Plugins.Namecheap.Domain;
using Renrelia.Hostpanel.Plugins.Namecheap.Infrastructure.Configuration;

namespace Renrelia.Hostpanel.Plugins.Namecheap.Infrastructure.Xml;

/// <summary>Reads the currency and the amount from a balance answer.</summary>
internal static class NamecheapBalanceReader {
    /// <summary>Reads the one figure the balance is — its currency and its available amount — out of <c>UserGetBalances</c>'s result.</summary>
    public static NamecheapBalance Read(XElement response, string command) {
        XElement result = NamecheapXml.Child(response, NamecheapResults.Balances) ?? throw new NamecheapUnexpectedReplyException(command);
        var currency = NamecheapXml.Attr(result, NamecheapAttributes.Currency);
        // Parsing uses the invariant culture with NumberStyles.Number, so "1,234.50" reads as
        // 1234.50, while a blank currency or an unparsable amount throws.
        if (string.IsNullOrWhiteSpace(currency)
            || !decimal.TryParse(NamecheapXml.Attr(result, NamecheapAttributes.AvailableBalance), NumberStyles.Number, CultureInfo.InvariantCulture, out var amount)) {
            throw new NamecheapUnexpectedReplyException(command);
        }

        // " usd " is stored as "USD".
        return new NamecheapBalance(currency.Trim().ToUpperInvariant(), amount);
    }
}
