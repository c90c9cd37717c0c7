using Hostpanel.Sdk.Plugins.Registrar;
using Renrelia.Hostpanel.Plugins.Namecheap.Domain;
using Renrelia.Hostpanel.Plugins.Namecheap.Infrastructure.Configuration;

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
        AddRole(form, NamecheapFields.RegistrantRole, contacts.Registrant);
        AddRole(form, NamecheapFields.TechRole, contacts.Tech);
        AddRole(form, NamecheapFields.AdminRole, contacts.Admin);
        // The Billing contact is written under the AuxBilling prefix.
        AddRole(form, NamecheapFields.BillingRole, contacts.Billing);
    }

    /// <summary>
    /// A missing organization or second address line is written as an empty string, so every role
    /// always carries all eleven keys, 44 in total. The indexer overwrites keys already in the
    /// form.
    /// </summary>
    private static void AddRole(IDictionary<string, string> form, string role, RegistrarContact contact)
    {
        form[role + NamecheapFields.ContactFirstName] = contact.FirstName;
        form[role + NamecheapFields.ContactLastName] = contact.LastName;
        form[role + NamecheapFields.ContactOrganization] = contact.Organization ?? string.Empty;
        form[role + NamecheapFields.ContactEmail] = contact.Email;
        form[role + NamecheapFields.ContactPhone] = contact.Phone;
        form[role + NamecheapFields.ContactAddress1] = contact.Address1;
        form[role + NamecheapFields.ContactAddress2] = contact.Address2 ?? string.Empty;
        form[role + NamecheapFields.ContactCity] = contact.City;
        form[role + NamecheapFields.ContactState] = contact.State;
        form[role + NamecheapFields.ContactPostalCode] = contact.PostalCode;
        form[role + NamecheapFields.ContactCountry] = contact.Country;
    }
}
