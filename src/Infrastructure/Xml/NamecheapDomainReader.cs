/*
 * Turns the reply elements of domain check, list, info, renew and transfer-list commands into SDK
 * and plugin records, using the case-insensitive NamecheapXml helpers. Each public method reads
 * the element it is given plus the command name, which goes into NamecheapUnexpectedReplyException
 * when a required element or attribute is missing. Both list readers map each entry, drop rows
 * without a name, and read the total from a Paging element beside the result rather than inside
 * it.
 */
using System.Globalization;
using System.Xml.Linq;
using Hostpanel.Sdk.Plugins.Enums;
using Hostpanel.Sdk.Plugins.Registrar;
using Renrelia.Hostpanel.Plugins.Namecheap.Domain;
using Renrelia.Hostpanel.Plugins.Namecheap.Domain.Enums;
using Renrelia.Hostpanel.Plugins.Namecheap.Infrastructure.Configuration;

namespace Renrelia.Hostpanel.Plugins.Namecheap.Infrastructure.Xml;

/// <summary>
/// Reads the domain-shaped Namecheap reply bodies: domains.check, domains.getList,
/// domains.getInfo, and the inbound transfer list.
/// </summary>
internal static class NamecheapDomainReader
{
    private const string CheckResult = "DomainCheckResult";
    private const string ListResult = "DomainGetListResult";
    private const string ListEntry = "Domain";
    private const string InfoResult = "DomainGetInfoResult";
    private const string TransferListResult = "TransferGetListResult";
    private const string TransferEntry = "Transfer";
    private const string Paging = "Paging";
    private const string TotalItems = "TotalItems";
    private const string DomainDetails = "DomainDetails";
    private const string Whoisguard = "Whoisguard";
    private const string WhoisguardIdName = "ID";
    private const string CreatedDate = "CreatedDate";
    private const string ExpiredDate = "ExpiredDate";
    private const string NoSubscriptionId = "0";
    private const string PremiumCurrency = "USD";

    public static RegistrarAvailability ReadAvailability(XElement response, string domainName, string command)
    {
        // A reply may hold several check results. The one whose Domain attribute matches
        // domainName, ignoring case, is used, and no match throws.
        var check = response.Children(CheckResult).FirstOrDefault(entry =>
                        string.Equals(entry.Attr(NamecheapAttributes.Domain), domainName, StringComparison.OrdinalIgnoreCase))
            ?? throw new NamecheapUnexpectedReplyException(command);
        // Available is required even when an error number is present, because it is read before
        // the error branch.
        var available = check.Attr(NamecheapAttributes.Available)
            ?? throw new NamecheapUnexpectedReplyException(command);
        var errorNo = check.Attr(NamecheapAttributes.ErrorNo);
        // A non-zero error number wins over the Available flag. An ErrorNo that does not parse
        // also counts as an error, since ToInt gives null and null != 0. "0" or an empty attribute
        // falls through.
        if (!string.IsNullOrEmpty(errorNo) && NamecheapXml.ToInt(errorNo) != 0)
        {
            var failure = NamecheapFailures.Classify(errorNo);
            // Only a failure classified as TldNotSupported keeps its own reason. Every other
            // classification becomes ProviderError.
            var reason = failure == NamecheapFailure.TldNotSupported
                ? RegistrarAvailabilityReason.TldNotSupported
                : RegistrarAvailabilityReason.ProviderError;
            return new RegistrarAvailability(false) { Reason = reason };
        }
        if (!NamecheapXml.IsTrue(available))
        {
            return new RegistrarAvailability(false) { Reason = RegistrarAvailabilityReason.Unavailable };
        }
        if (!NamecheapXml.IsTrue(check.Attr(NamecheapAttributes.IsPremiumName)))
        {
            return new RegistrarAvailability(true);
        }
        // A premium name without a positive, parseable registration price can't be quoted, so it
        // is reported unavailable with ProviderError.
        var registration = ReadPrice(check.Attr(NamecheapAttributes.PremiumRegistrationPrice));
        if (registration is null)
        {
            return new RegistrarAvailability(false) { Reason = RegistrarAvailabilityReason.ProviderError };
        }
        // The renewal price is optional, and a null here is passed on as it is.
        var renewal = ReadPrice(check.Attr(NamecheapAttributes.PremiumRenewalPrice));
        return new RegistrarAvailability(true)
        {
            Reason = RegistrarAvailabilityReason.Premium,
            PremiumPrice = new RegistrarPremiumPrice(PremiumCurrency, registration.Value, renewal),
        };
    }

    /// <summary>
    /// Parses with the invariant culture: "12.50" gives 12.50, while "0.00", a negative amount or
    /// unparseable text gives null.
    /// </summary>
    private static decimal? ReadPrice(string? text) =>
        decimal.TryParse(text, NumberStyles.Number, CultureInfo.InvariantCulture, out var value)
        && value > 0
            ? value
            : null;

    public static NamecheapPage<NamecheapDomainSummary> ReadList(XElement response, string command)
    {
        // Throws only when the result element is missing. A result with no entries yields an empty
        // list.
        var list = (response.Child(ListResult)
                       ?? throw new NamecheapUnexpectedReplyException(command))
            .Children(ListEntry)
            .Select(entry => new NamecheapDomainSummary(
                entry.Attr(NamecheapAttributes.Name) ?? string.Empty,
                NamecheapDates.Parse(entry.Attr(NamecheapAttributes.Expires)),
                NamecheapXml.IsTrue(entry.Attr(NamecheapAttributes.IsLocked)),
                NamecheapXml.IsTrue(entry.Attr(NamecheapAttributes.IsOurDns)),
                NamecheapXml.IsTrue(entry.Attr(NamecheapAttributes.IsExpired))))
            // A row with no name is skipped.
            .Where(summary => summary.Name.Length > 0)
            .ToList();
        // A missing or unparseable count reads as null.
        var totalItems = NamecheapXml.ToInt(response.Child(Paging)?.Child(TotalItems)?.Text());
        return new NamecheapPage<NamecheapDomainSummary>(list, totalItems);
    }

    public static NamecheapDomainInfo ReadInfo(XElement response, string command)
    {
        var result = response.Child(InfoResult)
            ?? throw new NamecheapUnexpectedReplyException(command);
        var details = result.Child(DomainDetails);
        var whoisguard = result.Child(Whoisguard);
        // Whoisguard and its ID element are optional. If either is missing, guardId is null and
        // the domain reads as NotPresent.
        var guardId = whoisguard?.Child(WhoisguardIdName)?.Text();
        // An ID of "0" means no privacy subscription, so the domain reads as NotPresent and its
        // Enabled flag is ignored.
        var guarded = guardId is { Length: > 0 } && guardId != NoSubscriptionId;
        var privacy = !guarded
            ? NamecheapPrivacy.NotPresent
            : NamecheapXml.IsTrue(whoisguard?.Attr(NamecheapAttributes.Enabled))
                ? NamecheapPrivacy.Enabled
                : NamecheapPrivacy.Disabled;
        // The subscription ID is passed on only when guarded, so a "0" never leaves this method.
        return new NamecheapDomainInfo(
            NamecheapDates.Parse(details.Child(CreatedDate).Text()),
            NamecheapDates.Parse(details.Child(ExpiredDate).Text()),
            privacy,
            guarded ? guardId : null);
    }

    /// <summary>
    /// Takes the result element itself rather than the whole response, and reads the new expiry
    /// from its DomainDetails/ExpiredDate child.
    /// </summary>
    public static DateTimeOffset? ReadRenewedExpiry(XElement result) =>
        NamecheapDates.Parse(result.Child(DomainDetails).Child(ExpiredDate).Text());

    public static NamecheapPage<string> ReadTransfers(XElement response, string command)
    {
        // Follows the same pattern as ReadList: entries with a missing or empty DomainName are
        // dropped, and the total comes from Paging beside the result.
        var list = (response.Child(TransferListResult)
                       ?? throw new NamecheapUnexpectedReplyException(command))
            .Children(TransferEntry)
            .Select(entry => entry.Attr(NamecheapAttributes.DomainName) ?? string.Empty)
            .Where(name => name.Length > 0)
            .ToList();
        var totalItems = NamecheapXml.ToInt(response.Child(Paging)?.Child(TotalItems)?.Text());
        return new NamecheapPage<string>(list, totalItems);
    }
}
