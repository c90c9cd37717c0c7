using System;
using System.Xml.Linq;
using Renrelia.Hostpanel.Plugins.Namecheap.Domain;
using Renrelia.Hostpanel.Plugins.Namecheap.Domain.Enums;
using Microsoft.Extensions.Logging;

namespace Renrelia.Hostpanel.Plugins.Namecheap.Infrastructure.Xml;

/// <summary>Carries out the rules every Namecheap answer is read against, once, for all four capabilities.</summary>
internal sealed class NamecheapAnswers {
    private readonly ILogger _logger;

    /// <summary>Creates the rule over the logger that records the refusals the rule reads.</summary>
    public NamecheapAnswers(ILogger logger) {
        _logger = logger;
    }

    /// <summary>The command's own confirmation element, named and confirmed as the answer gives it.</summary>
    public static XElement Confirmed(NamecheapResponse response, string resultName, string confirmAttribute, string command) {
        XElement? result = NamecheapXml.Child(response.CommandResponse, resultName);
        // A missing element and an absent or false attribute are treated alike, as an unexpected
        // reply.
        if (result is null || !NamecheapXml.IsTrue(NamecheapXml.Attr(result, confirmAttribute))) {
            throw new NamecheapUnexpectedReplyException(command);
        }

        return result;
    }

    /// <summary>Whether the answered page was the last one, from the total it carried when there was one.</summary>
    public static bool IsLastPage<T>(NamecheapPage<T> listing, int page, int pageSize) {
        // A page that carries no items ends the listing, whatever total it carried.
        if (listing.Items.Count == 0) {
            return true;
        }

        // With a total: page 3 of size 20 against 50 items gives 60 >= 50, so it is the last page.
        // Without a total, only a short page ends it: 15 < 20.
        return listing.TotalItems is { } total ? page * pageSize >= total : listing.Items.Count < pageSize;
    }

    /// <summary>Whether the answer carried an error, classified onto a refusal the panel names, and logged when it is not recorded.</summary>
    public NamecheapFailure? RefusalOf(NamecheapResponse response, string command) {
        string? code = response.ErrorNumber;
        if (code is null) {
            return null;
        }

        NamecheapFailure? failure = NamecheapFailures.Classify(code);
        // An unlisted code throws rather than returning null, so null from this method means only
        // that the answer carried no error number.
        if (failure is null) {
            _logger.LogWarning("Namecheap answered {Command} with the unlisted error {ErrorNumber}.", command, code);
            throw new NamecheapUnexpectedReplyException(command);
        }

        _logger.LogWarning("Namecheap refused {Command} with error {ErrorNumber}.", command, code);
        return failure;
    }
}
