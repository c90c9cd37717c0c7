using System;
using System.Linq;

namespace Renrelia.Hostpanel.Plugins.Namecheap.Domain;

/// <summary>
///     A domain split the way Namecheap wants it: the first label apart, the rest as the TLD.
/// </summary>
/// <remarks>
///     The central system hands over one name. Namecheap takes two: the first label, and everything
///     after it. Deciding where to cut is a fact of the domain name, not of a contract, so it lives
///     with its types.
/// </remarks>
/// <param name="Label">The first label.</param>
/// <param name="Tld">Everything after it.</param>
public sealed record NamecheapDomainName(string Label, string Tld)
{
    private const char LabelSeparator = '.';
    private const char Hyphen = '-';
    private const int MaxLabelLength = 63;

    /// <summary>The name as it stands.</summary>
    public string Full => $"{Label}{LabelSeparator}{Tld}";

    /// <summary>
    ///     Splits a name into a <see cref="Label" /> and a <see cref="Tld" />, or refuses to.
    /// </summary>
    /// <param name="domainName">The name in question.</param>
    /// <returns>
    ///     The split, or <see langword="null" /> when the name has fewer than two labels or a label
    ///     that is not valid.
    /// </returns>
    public static NamecheapDomainName? TrySplit(string domainName)
    {
        if (string.IsNullOrWhiteSpace(domainName))
        {
            return null;
        }

        // Surrounding whitespace and any trailing dots are dropped, so "example.com." splits like
        // "example.com". An empty label inside, as in "a..com", fails the label check below.
        var labels = domainName.Trim().TrimEnd('.').Split(LabelSeparator);
        if (labels.Length < 2 || !labels.All(IsLabel))
        {
            return null;
        }

        // The cut always falls after the first label, whatever the suffix: "shop.example.co.uk"
        // gives Label "shop" and Tld "example.co.uk".
        return new NamecheapDomainName(labels[0], string.Join(LabelSeparator, labels.Skip(1)));
    }

    private static bool IsLabel(string label) =>
        label is { Length: > 0 and <= MaxLabelLength }
        && label.All(character => char.IsLetterOrDigit(character) || (character == Hyphen));
}
