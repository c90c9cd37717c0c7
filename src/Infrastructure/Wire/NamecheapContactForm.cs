using Hostpanel.Sdk.Plugins.Registrar;
using Renrelia.Hostpanel.Plugins.Namecheap.Domain;

namespace Renrelia.Hostpanel.Plugins.Namecheap.Infrastructure.Wire;

/// <summary>
/// Writes the eleven contact fields once per contact block, under the role
/// prefix of the block: Registrant, Tech, Admin and AuxBilling.
/// </summary>
internal static class NamecheapContactForm
{
    // One set of wire names per role — the four blocks differ only in the
    // prefix the create command stamps on them.
    public static void Add(IDictionary<string, string> form, NamecheapContactSet contacts)
    {
        AddRole(form, "Registrant", contacts.Registrant);
        AddRole(form, "Tech", contacts.Tech);
        AddRole(form, "Admin", contacts.Admin);
        // The Billing contact is written under the AuxBilling prefix.
        AddRole(form, "AuxBilling", contacts.Billing);
    }

    /// <summary>
    /// A missing organization or second address line is written as an empty string, so every role
    /// always carries all eleven keys, 44 in total. The indexer overwrites keys already in the
    /// form.
    /// </summary>
    private static void AddRole(IDictionary<string, string> form, string role, RegistrarContact contact)
    {
        form[role + "FirstName"] = contact.FirstName;
        form[role + "LastName"] = contact.LastName;
        form[role + "OrganizationName"] = contact.Organization ?? string.Empty;
        form[role + "EmailAddress"] = contact.Email;
        form[role + "Phone"] = contact.Phone;
        form[role + "Address1"] = contact.Address1;
        form[role + "Address2"] = contact.Address2 ?? string.Empty;
        form[role + "City"] = contact.City;
        form[role + "StateProvince"] = contact.State;
        form[role + "PostalCode"] = contact.PostalCode;
        form[role + "Country"] = contact.Country;
    }
}
