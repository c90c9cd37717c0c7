using System;
using System.Globalization;

namespace Renrelia.Hostpanel.Plugins.Namecheap.Infrastructure.Xml;

/// <summary>Reads an instant out of the wording Namecheap wrote it in, whatever shape the date carried.</summary>
/// <remarks><para>A date written without an offset is read as UTC.</para></remarks>
internal static class NamecheapDates {
    private const char NarrowNoBreakSpace = '\u202F';
    private const char NoBreakSpace = '\u00A0';

    /// <summary>Reads the instant out of the wording, or null when it does not read as one.</summary>
    public static DateTimeOffset? Parse(string? raw) {
        // The narrow no-break space and the no-break space both become a plain space before the wording is parsed.
        var normalized = raw?.Replace(NarrowNoBreakSpace, ' ').Replace(NoBreakSpace, ' ');
        // A null wording fails to parse and gives null. The invariant culture keeps the day and
        // month order independent of the machine's culture.
        return DateTimeOffset.TryParse(normalized, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal, out DateTimeOffset stamp)
            ? stamp
            : null;
    }
}
