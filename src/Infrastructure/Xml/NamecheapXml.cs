using System.Globalization;
using System.Xml.Linq;

namespace Renrelia.Hostpanel.Plugins.Namecheap.Infrastructure.Xml;

/// <summary>
/// Local-name navigation over a Namecheap response element. Every lookup is by
/// local name and ignores case.
/// </summary>
internal static class NamecheapXml
{
    // Namecheap encodes its boolean response fields as true/false; the
    // comparison ignores case.
    private const string TrueText = "true";

    /// <summary>
    /// Returns the first matching child only. A null parent gives null, so chained lookups never
    /// throw.
    /// </summary>
    public static XElement? Child(this XElement? parent, string name) =>
        parent?.Elements().FirstOrDefault(element => element.Is(name));

    public static IEnumerable<XElement> Children(this XElement? parent, string name) =>
        parent?.Elements().Where(element => element.Is(name)) ?? Enumerable.Empty<XElement>();

    public static string? Attr(this XElement? element, string name) =>
        element?.Attributes().FirstOrDefault(attribute =>
            string.Equals(attribute.Name.LocalName, name, StringComparison.OrdinalIgnoreCase))?.Value;

    /// <summary>
    /// A null element reads as empty text, and the value is trimmed.
    /// </summary>
    public static string Text(this XElement? element) => element?.Value.Trim() ?? string.Empty;

    /// <summary>
    /// " TRUE " counts as true; null, "1" or "yes" count as false.
    /// </summary>
    public static bool IsTrue(string? value) => string.Equals(value?.Trim(), TrueText, StringComparison.OrdinalIgnoreCase);

    /// <summary>
    /// Parses a provider integer field; absent or unparseable text reads as null.
    /// </summary>
    public static int? ToInt(string? value) =>
        int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out var number)
            ? number
            : null;

    private static bool Is(this XElement element, string name) =>
        string.Equals(element.Name.LocalName, name, StringComparison.OrdinalIgnoreCase);
}
