/*
 * Turns a contacts answer into the panel's registrant contact. A missing DomainContactsResult
 * element throws NamecheapUnexpectedReplyException, and a result without a Registrant child gives
 * null. Otherwise each field is read as the text of its named child.
 */
using System.Xml.Linq;
using Hostpanel.Sdk.Plugins.Registrar;
using Renrelia.Hostpanel.Plugins.Namecheap.Domain;

namespace Renrelia.Hostpanel.Plugins.Namecheap.Infrastructure.Xml;

/// <summary>Reads the registrant — the one contact the holder owes the panel — out of a contacts answer.</summary>
internal static class NamecheapContactReader {
    private const string ContactsResult = "DomainContactsResult";
    private const string Registrant = "Registrant";

    /// <summary>Reads the registrant out of the answer, or null when the account carried none.</summary>
    public static RegistrarContact? ReadRegistrant(XElement response, string command) {
        // A missing result element is treated as a malformed answer, unlike a missing registrant,
        // which the caller receives as null.
        var result = NamecheapXml.Child(response, ContactsResult) ?? throw new NamecheapUnexpectedReplyException(command);
        var registrant = NamecheapXml.Child(result, Registrant);
        if (registrant is null) {
            return null;
        }

        // Only the organization and the second address line become null when their text is empty;
        // an empty City, for instance, is passed on as an empty string.
        var organization = NamecheapXml.Text(NamecheapXml.Child(registrant, "OrganizationName"));
        var address2 = NamecheapXml.Text(NamecheapXml.Child(registrant, "Address2"));
        // The arguments are positional, so their order must follow the RegistrarContact
        // constructor.
        return new RegistrarContact(
            NamecheapXml.Text(NamecheapXml.Child(registrant, "FirstName")),
            NamecheapXml.Text(NamecheapXml.Child(registrant, "LastName")),
            organization.Length == 0 ? null : organization,
            NamecheapXml.Text(NamecheapXml.Child(registrant, "EmailAddress")),
            NamecheapXml.Text(NamecheapXml.Child(registrant, "Phone")),
            NamecheapXml.Text(NamecheapXml.Child(registrant, "Address1")),
            address2.Length == 0 ? null : address2,
            NamecheapXml.Text(NamecheapXml.Child(registrant, "City")),
            NamecheapXml.Text(NamecheapXml.Child(registrant, "StateProvince")),
            NamecheapXml.Text(NamecheapXml.Child(registrant, "PostalCode")),
            NamecheapXml.Text(NamecheapXml.Child(registrant, "Country")));
    }
}
