using Hostpanel.Sdk.Plugins.Registrar;

namespace Renrelia.Hostpanel.Plugins.Namecheap.Domain;

/// <summary>
/// Checks on a contact this module holds while it works.
/// </summary>
public static class NamecheapContacts
{
    /// <summary>
    /// Whether this contact has every field Namecheap asks of one.
    /// </summary>
    /// <remarks>
    /// Nothing here checks that a field is spelled as the registry expects,
    /// only that it is filled in.
    /// </remarks>
    public static bool IsComplete(RegistrarContact contact)
        => !string.IsNullOrWhiteSpace(contact.FirstName)
            && !string.IsNullOrWhiteSpace(contact.LastName)
            && !string.IsNullOrWhiteSpace(contact.Email)
            && !string.IsNullOrWhiteSpace(contact.Phone)
            && !string.IsNullOrWhiteSpace(contact.Address1)
            && !string.IsNullOrWhiteSpace(contact.City)
            && !string.IsNullOrWhiteSpace(contact.PostalCode)
            && !string.IsNullOrWhiteSpace(contact.Country);

    /// <summary>Whether two contacts would ask Namecheap to note the same person.</summary>
    /// <remarks>Compared field by field, trimmed and ignoring case; organisation and state included.</remarks>
    public static bool AreSame(RegistrarContact left, RegistrarContact right)
        => Same(left.FirstName, right.FirstName)
            && Same(left.LastName, right.LastName)
            && Same(left.Organization, right.Organization)
            && Same(left.Email, right.Email)
            && Same(left.Phone, right.Phone)
            && Same(left.Address1, right.Address1)
            && Same(left.Address2, right.Address2)
            && Same(left.City, right.City)
            && Same(left.State, right.State)
            && Same(left.PostalCode, right.PostalCode)
            && Same(left.Country, right.Country);

    /// <summary>
    /// Null, empty and whitespace-only all compare equal here. A contact with no Address2 matches
    /// one whose Address2 is a single space. " Smith" and "SMITH" also count as the same, since the
    /// comparison trims and ignores case ordinally.
    /// </summary>
    private static bool Same(string? left, string? right)
        => string.Equals(
            (left ?? string.Empty).Trim(),
            (right ?? string.Empty).Trim(),
            StringComparison.OrdinalIgnoreCase);
}
