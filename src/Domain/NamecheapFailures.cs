using System;
using System.Collections.Generic;

using Renrelia.Hostpanel.Plugins.Namecheap.Domain.Enums;

namespace Renrelia.Hostpanel.Plugins.Namecheap.Domain;

/// <summary>
///     The reasons Namecheap refuses a request, named for Hostpanel.
/// </summary>
public static class NamecheapFailures
{
    /// <summary>Error numbers the module understands, and what each means.</summary>
    private static readonly Dictionary<string, NamecheapFailure> Known = new(StringComparer.Ordinal)
    {
        // Not found
        ["2019166"] = NamecheapFailure.NotFound,
        ["2016166"] = NamecheapFailure.NotFound,
        ["3016166"] = NamecheapFailure.NotFound,
        ["3019510"] = NamecheapFailure.NotFound,

        // Not available to register
        ["3019166"] = NamecheapFailure.DomainUnavailable,
        ["4019166"] = NamecheapFailure.DomainUnavailable,

        // TLD the account cannot use
        ["2030280"] = NamecheapFailure.TldNotSupported,
        ["2011280"] = NamecheapFailure.TldNotSupported,

        // Contacts
        ["2015182"] = NamecheapFailure.ContactInvalid,
        ["2010323"] = NamecheapFailure.ContactInvalid,
        ["2010324"] = NamecheapFailure.ContactInvalid,
        ["2010325"] = NamecheapFailure.ContactInvalid,
        ["2010326"] = NamecheapFailure.ContactInvalid,
        ["2010327"] = NamecheapFailure.ContactInvalid,
        ["2011322"] = NamecheapFailure.ContactInvalid,

        // Nameservers
        ["2011168"] = NamecheapFailure.NameserverInvalid,
        ["3011288"] = NamecheapFailure.NameserverInvalid,

        ["3013288"] = NamecheapFailure.DnsRecordInvalid,

        // The command is not open to our account
        ["1010101"] = NamecheapFailure.AccessDenied,
        ["1011102"] = NamecheapFailure.AccessDenied,
        ["1017150"] = NamecheapFailure.AccessDenied,
        ["1019103"] = NamecheapFailure.AccessDenied,
        ["2033409"] = NamecheapFailure.AccessDenied
    };

    /// <summary>
    ///     What a Namecheap error number means on its own terms, where the module has decided.
    /// </summary>
    /// <param name="errorNumber">The <c>ErrorNumber</c> attribute of an error, verbatim.</param>
    /// <returns>The reason, or — when the number is not one the module understands — none.</returns>
    public static NamecheapFailure? Classify(string errorNumber) => Known.TryGetValue(errorNumber, out var failure)
        ? failure
        : null;
}
