/*
 * Holds the four contacts of a registration. From passes the registrant to each role's call on
 * roles to fill admin, tech and billing. IsComplete and IsRegistrantOnly check all four contacts
 * through NamecheapContacts.
 */
using Hostpanel.Sdk.Plugins.Registrar;

namespace Renrelia.Hostpanel.Plugins.Namecheap.Domain;

public sealed record NamecheapContactSet(
    RegistrarContact Registrant,
    RegistrarContact Admin,
    RegistrarContact Tech,
    RegistrarContact Billing
)
{
    public static NamecheapContactSet From(RegistrarContact registrant, RegistrarRoleContacts roles) =>
        new(registrant, roles.AdminOr(registrant), roles.TechnicalOr(registrant), roles.BillingOr(registrant));

    public bool IsComplete() => NamecheapContacts.IsComplete(Registrant)
        && NamecheapContacts.IsComplete(Admin)
        && NamecheapContacts.IsComplete(Tech)
        && NamecheapContacts.IsComplete(Billing);

    /// <summary>
    /// True only when admin, tech and billing each compare as the same as the registrant under
    /// NamecheapContacts.AreSame.
    /// </summary>
    public bool IsRegistrantOnly() => NamecheapContacts.AreSame(Registrant, Admin)
        && NamecheapContacts.AreSame(Registrant, Tech)
        && NamecheapContacts.AreSame(Registrant, Billing);
}
