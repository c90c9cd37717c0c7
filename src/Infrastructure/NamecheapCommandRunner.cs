using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using Renrelia.Hostpanel.Plugins.Namecheap.Domain;
using Renrelia.Hostpanel.Plugins.Namecheap.Domain.Enums;
using Renrelia.Hostpanel.Plugins.Namecheap.Infrastructure.Xml;

namespace Renrelia.Hostpanel.Plugins.Namecheap.Infrastructure;

/// <summary>Carries out the three shapes of Namecheap command the plugin makes: a query that answers with data, a change that asks for nothing back, and a purchase that owes the panel a date.</summary>
internal sealed class NamecheapCommandRunner {
    private readonly NamecheapRequestSender _sender;
    private readonly NamecheapAnswers _answers;

    /// <summary>Creates the runner over the sender that carries the commands and the rule that classifies the answers.</summary>
    public NamecheapCommandRunner(NamecheapRequestSender sender, NamecheapAnswers answers) {
        _sender = sender;
        _answers = answers;
    }

    /// <summary>Carries out a command that returns data, and reads the data from the answer.</summary>
    public async Task<NamecheapReply<T>> QueryAsync<T>(NamecheapConnection connection, string command, Dictionary<string, string> form, Func<XElement, T> read, CancellationToken ct) where T : class {
        // A timeout or transport fault in the sender surfaces here as
        // NamecheapUnexpectedReplyException, never as a refusal.
        NamecheapResponse response = await _sender.SendAsync(connection, command, form, ct);
        // A listed error number comes back as a refusal and an unlisted one throws, so the reader
        // runs only on an answer with no error number.
        NamecheapFailure? refusal = _answers.RefusalOf(response, command);
        return refusal is { } failure
            ? NamecheapReply<T>.Refused(failure)
            : NamecheapReply<T>.Answered(read(response.CommandResponse));
    }

    /// <summary>Carries out a command that changes an account and asks nothing back.</summary>
    public async Task<NamecheapReply> ChangeAsync(NamecheapConnection connection, string command, Dictionary<string, string> form, string resultName, string confirmAttribute, CancellationToken ct) {
        NamecheapResponse response = await _sender.SendAsync(connection, command, form, ct);
        NamecheapFailure? refusal = _answers.RefusalOf(response, command);
        if (refusal is { } failure) {
            return NamecheapReply.Refused(failure);
        }

        // The element is discarded, but the check still matters: a missing result element or a
        // confirm attribute that is not true throws instead of reporting acceptance.
        NamecheapAnswers.Confirmed(response, resultName, confirmAttribute, command);
        return NamecheapReply.Accepted;
    }

    /// <summary>Carries out a purchase, which leaves the panel owing the date the account runs to.</summary>
    public async Task<NamecheapReply<NamecheapPurchase>> PurchaseAsync(NamecheapConnection connection, string command, Dictionary<string, string> form, string resultName, string confirmAttribute, Func<XElement, DateTimeOffset?> readExpiry, CancellationToken ct) {
        NamecheapResponse response = await _sender.SendAsync(connection, command, form, ct);
        NamecheapFailure? refusal = _answers.RefusalOf(response, command);
        if (refusal is { } failure) {
            return NamecheapReply<NamecheapPurchase>.Refused(failure);
        }

        XElement result = NamecheapAnswers.Confirmed(response, resultName, confirmAttribute, command);
        // The expiry reader may give null, and the purchase is still answered, with no date.
        return NamecheapReply<NamecheapPurchase>.Answered(new NamecheapPurchase(readExpiry(result)));
    }
}
