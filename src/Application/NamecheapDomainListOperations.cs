/*
 * Converts one page of the account's domain list into a RegistrarDomainPage and uses the page
 * number, written as a plain invariant-culture string, as the cursor. ListDomainsAsync first
 * resolves the connection, then parses the cursor with TryReadPage and fetches that single page.
 * It returns the next page number as the cursor unless the reply says it is the last page.
 */
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Hostpanel.Sdk.Plugins.Enums;
using Hostpanel.Sdk.Plugins.Registrar;
using Hostpanel.Sdk.Plugins.Results;
using Renrelia.Hostpanel.Plugins.Namecheap.Application.Interfaces;
using Renrelia.Hostpanel.Plugins.Namecheap.Domain;
using Renrelia.Hostpanel.Plugins.Namecheap.Domain.Enums;

namespace Renrelia.Hostpanel.Plugins.Namecheap.Application;

/// <summary>
/// Lists the account's registered domains, one page at a time.
/// </summary>
internal sealed class NamecheapDomainListOperations
{
    /// <summary>
    /// Pages are counted from 1: a null cursor maps to this value, and any smaller number is
    /// rejected.
    /// </summary>
    private const int FirstPage = 1;

    private readonly INamecheapApi _api;

    public NamecheapDomainListOperations(INamecheapApi api)
    {
        _api = api;
    }

    public async Task<ValueResult<RegistrarDomainPage, RegistrarRefusalReason>>
        ListDomainsAsync(RegistrarDomainListContext context, CancellationToken ct)
    {
        // An unresolvable connection is reported as no access before the cursor is checked.
        NamecheapConnection? connection = _api.Resolve(context.Connection);
        if (connection is null)
        {
            return NamecheapOutcomes.ValueNoAccess<RegistrarDomainPage>();
        }

        if (!TryReadPage(context.Cursor, out int page))
        {
            // A cursor that was never one of ours.
            return NamecheapOutcomes.ValueRefused<RegistrarDomainPage>(
                RegistrarRefusalReason.NotDelegated);
        }

        NamecheapReply<NamecheapDomainPage> reply = await _api.ListDomainsPageAsync(connection, null, page, ct);
        if (reply.Failure is { } failure)
        {
            return NamecheapOutcomes.ValueFailure<RegistrarDomainPage>(failure);
        }

        NamecheapDomainPage value = reply.Require();
        // Each entry's name fills both RegistrarDomain arguments. For example, cursor "2" reads
        // page 2; if that page is not last, the returned cursor is "3", and if it is last, the
        // cursor is null, which ends the listing.
        return ValueResult<RegistrarDomainPage, RegistrarRefusalReason>.Done(
            new RegistrarDomainPage(
                [.. value.Items.Select(entry =>
                    new RegistrarListedDomain(new RegistrarDomain(entry.Name, entry.Name), entry.ExpiresAt))],
                value.IsLast ? null : (page + 1).ToString(CultureInfo.InvariantCulture)));
    }

    /// <summary>
    /// No cursor is the first page; a cursor must be one we handed out.
    /// </summary>
    private static bool TryReadPage(string? cursor, out int page)
    {
        // A null cursor is accepted as page 1. Otherwise "0" fails the page check, and "-1", " 3",
        // "3.0" or any value above int.MaxValue fail parsing, so the caller reports them as
        // refused.
        if (cursor is null)
        {
            page = FirstPage;
            return true;
        }

        // NumberStyles.None: no sign, no whitespace.
        return int.TryParse(cursor, NumberStyles.None, CultureInfo.InvariantCulture, out page) && page >= FirstPage;
    }
}
