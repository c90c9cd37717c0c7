/*
 * Converts between SDK DNS records and host rows that hold the record type as text. TryFrom builds
 * a new row from an editable record, and ToRecord converts a row back. Matches and HasContentOf
 * compare a row with a record, using case-insensitive type and host names, trimmed record fields
 * and SameAddress.
 */
using Hostpanel.Sdk.Plugins.Enums;
using Hostpanel.Sdk.Plugins.Registrar;

namespace Renrelia.Hostpanel.Plugins.Namecheap.Domain;

public sealed record NamecheapDnsHost(
    string? Id,
    string Name,
    string Type,
    string Address,
    int Ttl,
    int? MxPref
)
{
    /// <summary>
    /// The TTL range is inclusive, so a record with TTL 59 or 60001 gets no row from TryFrom.
    /// </summary>
    public const int MinTtl = 60;
    public const int MaxTtl = 60000;

    private const string TypeA = "A";
    private const string TypeAaaa = "AAAA";
    private const string TypeCname = "CNAME";
    private const string TypeMx = "MX";
    private const string TypeTxt = "TXT";
    private const string TypeNs = "NS";
    private const char RootDot = '.';

    public bool IsMx => string.Equals(Type, TypeMx, StringComparison.OrdinalIgnoreCase);

    public static NamecheapDnsHost? TryFrom(RegistrarDnsRecord record)
    {
        var type = TypeText(record.Type);
        // Alias records have no type text, so TryFrom rejects them, along with blank hosts or
        // values and out-of-range TTLs.
        var editable = type is not null
            && !string.IsNullOrWhiteSpace(record.Host)
            && !string.IsNullOrWhiteSpace(record.Value)
            && record.Ttl is >= MinTtl and <= MaxTtl;

        // An MX record also needs a priority. Id stays null because the row is new, and the
        // priority is copied for any type.
        return editable && (record.Type != RegistrarDnsRecordType.Mx || record.Priority is not null)
            ? new NamecheapDnsHost(null, record.Host.Trim(), type!, record.Value.Trim(), record.Ttl, record.Priority)
            : null;
    }

    public RegistrarDnsRecord? ToRecord()
    {
        // Type text outside the six known names gives null instead of throwing.
        var type = ParseType(Type);
        return type is null
            ? null
            : new RegistrarDnsRecord(Id, type.Value, Name, Address, Ttl, type.Value == RegistrarDnsRecordType.Mx ? MxPref : null);
    }

    /// <summary>
    /// Whether the supplied record is the one this row edits.
    /// </summary>
    public bool Matches(RegistrarDnsRecord record)
    {
        // A shared non-null Id decides the match. Otherwise type, trimmed host and address must
        // agree, and TTL and priority are ignored.
        if (record.Id is not null && string.Equals(Id, record.Id, StringComparison.Ordinal))
        {
            return true;
        }

        var type = TypeText(record.Type);
        return type is not null
            && string.Equals(Type, type, StringComparison.OrdinalIgnoreCase)
            && string.Equals(Name, record.Host.Trim(), StringComparison.OrdinalIgnoreCase)
            && SameAddress(record.Value.Trim());
    }

    /// <summary>
    /// Same as the fallback in Matches, but TTL must also be equal, and for MX so must the
    /// priority. Ids are not compared.
    /// </summary>
    public bool HasContentOf(RegistrarDnsRecord record)
    {
        var type = TypeText(record.Type);
        return type is not null
            && string.Equals(Type, type, StringComparison.OrdinalIgnoreCase)
            && string.Equals(Name, record.Host.Trim(), StringComparison.OrdinalIgnoreCase)
            && SameAddress(record.Value.Trim())
            && Ttl == record.Ttl
            && (record.Type != RegistrarDnsRecordType.Mx || MxPref == record.Priority);
    }

    /// <summary>
    /// Alias has no text form here. A value outside the enum throws.
    /// </summary>
    private static string? TypeText(RegistrarDnsRecordType type) => type switch
    {
        RegistrarDnsRecordType.A => TypeA,
        RegistrarDnsRecordType.Aaaa => TypeAaaa,
        RegistrarDnsRecordType.Cname => TypeCname,
        RegistrarDnsRecordType.Mx => TypeMx,
        RegistrarDnsRecordType.Txt => TypeTxt,
        RegistrarDnsRecordType.Ns => TypeNs,
        RegistrarDnsRecordType.Alias => null,
        _ => throw new ArgumentOutOfRangeException(nameof(type), type, "Not a record type of the SDK."),
    };

    /// <summary>
    /// The text is upper-cased first, so "mx" parses as MX.
    /// </summary>
    private static RegistrarDnsRecordType? ParseType(string text) => text.ToUpperInvariant() switch
    {
        TypeA => RegistrarDnsRecordType.A,
        TypeAaaa => RegistrarDnsRecordType.Aaaa,
        TypeCname => RegistrarDnsRecordType.Cname,
        TypeMx => RegistrarDnsRecordType.Mx,
        TypeTxt => RegistrarDnsRecordType.Txt,
        TypeNs => RegistrarDnsRecordType.Ns,
        _ => null,
    };

    /// <summary>
    /// TXT values compare exactly. Other addresses ignore case and trailing dots, so
    /// "Mail.example.com." equals "mail.example.com".
    /// </summary>
    private bool SameAddress(string other) => string.Equals(Type, TypeTxt, StringComparison.OrdinalIgnoreCase)
        ? string.Equals(Address, other, StringComparison.Ordinal)
        : string.Equals(Address.TrimEnd(RootDot), other.TrimEnd(RootDot), StringComparison.OrdinalIgnoreCase);
}
