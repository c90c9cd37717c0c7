/*
 * Tests the helpers the jobs are built on, calling them directly rather than through the plugin.
 * These cover domain splitting, endpoint resolution, connection building, DNS host and email
 * forward matching, contact comparison, reply envelope parsing, refusal mapping and paging, EPP
 * code encoding, pricing and dates. They pin down the normalising rules the job tests depend on:
 * trimming, case folding, trailing dots, and which differences count as a change.
 */
using System.Xml.Linq;
using Hostpanel.Sdk.Plugins.Enums;
using Hostpanel.Sdk.Plugins.Registrar;
using Microsoft.Extensions.Logging.Abstractions;
using Renrelia.Hostpanel.Plugins.Namecheap.Domain;
using Renrelia.Hostpanel.Plugins.Namecheap.Domain.Enums;
using Renrelia.Hostpanel.Plugins.Namecheap.Infrastructure.Configuration;
using Renrelia.Hostpanel.Plugins.Namecheap.Infrastructure.Wire;
using Renrelia.Hostpanel.Plugins.Namecheap.Infrastructure.Xml;
using static Renrelia.Hostpanel.Plugins.Namecheap.Tests.NamecheapTestTransport;

namespace Renrelia.Hostpanel.Plugins.Namecheap.Tests;

/// <summary>The rules the jobs rest on: names, endpoints, connections, records, contacts and the replies.</summary>
public sealed class NamecheapRuleTests
{
    /// <summary>
    /// An apex MX record with priority 10 and a TTL of 1800, used as the base for the DNS host
    /// variants below.
    /// </summary>
    private static readonly RegistrarDnsRecord Mail = new(null, RegistrarDnsRecordType.Mx, "@", "mail.example.com", 1800, 10);

    [Fact]
    public void Domain_names_split_after_the_first_label()
    {
        // The name is trimmed and its trailing dot dropped, then split at the first dot into
        // 'shop' and 'example.co.uk'. A single label, an empty label, an underscore or a
        // 64-character label (one over the DNS limit of 63) each give null.
        Assert.Equal(new NamecheapDomainName("shop", "example.co.uk"), NamecheapDomainName.TrySplit(" shop.example.co.uk. "));
        Assert.Null(NamecheapDomainName.TrySplit("com"));
        Assert.Null(NamecheapDomainName.TrySplit("a..com"));
        Assert.Null(NamecheapDomainName.TrySplit("under_score.com"));
        Assert.Null(NamecheapDomainName.TrySplit(new string('a', 64) + ".com"));
    }

    [Fact]
    public void Endpoints_take_only_plain_https_and_keep_test_mode_off_the_live_host()
    {
        // A blank or null address picks Sandbox in test mode and Live otherwise. A custom https
        // address is trimmed and its host lowercased. Test mode refuses the Live address, and
        // plain http and any query string are refused.
        Assert.Equal(NamecheapEndpoints.Sandbox, NamecheapEndpoints.Resolve(" ", testMode: true));
        Assert.Equal(NamecheapEndpoints.Live, NamecheapEndpoints.Resolve(null, testMode: false));
        Assert.Equal("https://localhost:5443/xml.response", NamecheapEndpoints.Resolve(" https://LOCALHOST:5443/xml.response ", testMode: true));
        Assert.Null(NamecheapEndpoints.Resolve(NamecheapEndpoints.Live, testMode: true));
        Assert.Null(NamecheapEndpoints.Resolve("http://localhost/xml.response", testMode: false));
        Assert.Null(NamecheapEndpoints.Resolve("https://localhost/xml.response?ApiKey=x", testMode: false));
    }

    [Fact]
    public void Connections_need_all_three_credentials_and_print_them_masked()
    {
        // The account name is trimmed to become ApiUser, and a blank API key gives null. The
        // printed form must not contain 'key', while it does show the client address.
        var connection = NamecheapConnection.TryCreate(Connection with { AccountName = " user " }, "https://e/x")!;

        Assert.Null(NamecheapConnection.TryCreate(Connection with { ApiKey = "  " }, "https://e/x"));
        Assert.Equal("user", connection.ApiUser);
        Assert.DoesNotContain("key", connection.ToString());
        Assert.Contains("ClientIp = 127.0.0.1", connection.ToString());
    }

    [Fact]
    public void Dns_hosts_take_editable_records_and_match_them_by_id_or_content()
    {
        // The value is trimmed and its trailing dot dropped, then the Id is set to 7 so both ways
        // of matching can be checked.
        var host = NamecheapDnsHost.TryFrom(Mail with { Value = " mail.example.com. " })! with { Id = "7" };

        // An MX record with no priority, a TTL of 59 or the Alias type cannot become a host. A TTL
        // of 60 is accepted in the matches below.
        Assert.Null(NamecheapDnsHost.TryFrom(Mail with { Priority = null }));
        Assert.Null(NamecheapDnsHost.TryFrom(Mail with { Ttl = 59 }));
        Assert.Null(NamecheapDnsHost.TryFrom(Mail with { Type = RegistrarDnsRecordType.Alias }));
        // An equal Id matches whatever the host.
        Assert.True(host.Matches(Mail with { Id = "7", Host = "other" }));
        // Without an Id, the content is compared, ignoring the case of an MX value and ignoring
        // the TTL.
        Assert.True(host.Matches(Mail with { Value = "MAIL.example.com", Ttl = 60 }));
        // HasContentOf is stricter than Matches: priority and TTL must agree as well.
        Assert.True(host.HasContentOf(Mail));
        Assert.False(host.HasContentOf(Mail with { Priority = 20 }));
        Assert.False(host.HasContentOf(Mail with { Ttl = 60 }));
        // A TXT value is compared with case, so 'V=SPF1' does not match 'v=spf1'.
        Assert.False(new NamecheapDnsHost(null, "@", "TXT", "v=spf1", 60, null)
            .Matches(new(null, RegistrarDnsRecordType.Txt, "@", "V=SPF1", 60)));
    }

    [Fact]
    public void Email_forwards_are_keyed_by_the_local_part()
    {
        var forward = new NamecheapEmailForward("info", "ana@example.org");

        // The address is trimmed and cut at its first '@'. A value without '@' is kept whole as
        // the mailbox.
        Assert.Equal("a", NamecheapEmailForward.MailboxOf(" a@b@c "));
        Assert.Equal("sales", NamecheapEmailForward.MailboxOf("sales"));
        // The mailbox compares without case, and the target is trimmed and compared without case.
        Assert.True(forward.IsFor("INFO@example.com"));
        Assert.True(forward.SendsTo(" ANA@example.org "));
    }

    [Fact]
    public void Contacts_are_complete_without_organization_and_compare_loosely()
    {
        // An empty State still leaves the contact complete, but a blank Country does not.
        Assert.True(NamecheapContacts.IsComplete(Ana with { State = "" }));
        Assert.False(NamecheapContacts.IsComplete(Ana with { Country = " " }));
        // A blank Address2, and a city differing only in case and trailing space, count as the
        // same contact. Adding an organization counts as a change.
        Assert.True(NamecheapContacts.AreSame(Ana, Ana with { Address2 = " ", City = "SPRINGFIELD " }));
        Assert.False(NamecheapContacts.AreSame(Ana, Ana with { Organization = "Lima Studio" }));
    }

    [Fact]
    public void Reply_envelopes_give_the_error_number_or_throw()
    {
        static NamecheapResponse Read(string body) => NamecheapResponseReader.Read(new StringReader(body), "test");

        // The error number is trimmed. -1 and a value too large for an int both read as '0'.
        Assert.Equal("2019166", Read(Error(" 2019166 ")).ErrorNumber);
        Assert.Equal("0", Read(Error("-1")).ErrorNumber);
        Assert.Equal("0", Read(Error("12345678901")).ErrorNumber);
        // CommandResponse holds the command's result element as its single child.
        Assert.Equal("DomainCheckResult", Read(Ok("<DomainCheckResult/>")).CommandResponse!.Elements().Single().Name.LocalName);
        // The root name and status are matched without case. This body has no command response, so
        // CommandResponse is null rather than an exception.
        Assert.Null(Read("<apiresponse Status='ok'/>").CommandResponse);
        // An unclosed document, a wrong root, a WARNING status or a DTD declaration each throw
        // NamecheapUnexpectedReplyException.
        Assert.Throws<NamecheapUnexpectedReplyException>(() => Read("<ApiResponse Status='OK'>"));
        Assert.Throws<NamecheapUnexpectedReplyException>(() => Read("<Response Status='OK'/>"));
        Assert.Throws<NamecheapUnexpectedReplyException>(() => Read("<ApiResponse Status='WARNING'/>"));
        Assert.Throws<NamecheapUnexpectedReplyException>(() => Read("<!DOCTYPE ApiResponse [<!ENTITY x 'y'>]><ApiResponse Status='OK'/>"));
    }

    [Fact]
    public void Answers_refuse_listed_numbers_throw_on_others_and_end_the_listing()
    {
        var answers = new NamecheapAnswers(NullLogger.Instance);
        NamecheapPage<string> Page(int count, int? total) => new(Enumerable.Repeat("a.com", count).ToList(), total);

        // A listed error number maps to AccessDenied, and a reply with no number gives null. '0'
        // is not a listed number, so it throws.
        Assert.Equal(NamecheapFailure.AccessDenied, answers.RefusalOf(new("1011102", null), "test"));
        Assert.Null(answers.RefusalOf(new(null, null), "test"));
        Assert.Throws<NamecheapUnexpectedReplyException>(() => answers.RefusalOf(new("0", null), "test"));
        // An empty page is always the last. With a total known, the last page is reached when page
        // × size reaches it: 3 × 20 = 60 ≥ 50 ends the listing, but 60 < 61 does not.
        Assert.True(NamecheapAnswers.IsLastPage(Page(0, 500), 1, 20));
        Assert.True(NamecheapAnswers.IsLastPage(Page(10, 50), 3, 20));
        Assert.False(NamecheapAnswers.IsLastPage(Page(20, 61), 3, 20));
        // Without a total, a page shorter than the page size ends the listing: 15 < 20 ends it,
        // while a full page of 20 does not.
        Assert.True(NamecheapAnswers.IsLastPage(Page(15, null), 1, 20));
        Assert.False(NamecheapAnswers.IsLastPage(Page(20, null), 1, 20));
    }

    [Fact]
    public void Epp_codes_go_out_plain_only_when_ascii_letters_and_digits()
    {
        // A code made only of ASCII letters and digits goes out unchanged. Any other code is sent
        // as 'base64:' followed by the Base64 of its bytes.
        Assert.Equal("Ab12", NamecheapEppCode.ToWire("Ab12"));
        Assert.Equal("base64:w6kjMQ==", NamecheapEppCode.ToWire("é#1"));
    }

    [Fact]
    public void Pricing_reads_yearly_domain_prices_per_tld()
    {
        // Only the domains product type counts, its name matched without case; the ssl entry is
        // skipped. Category names are trimmed and matched without case. The TLD loses its spaces
        // and leading dot and is lowercased, and the currency is uppercased.
        var pricing = NamecheapPricingReader.Read(XElement.Parse(
            "<CommandResponse><UserGetPricingResult>"
            + "<ProductType Name='ssl'><ProductCategory Name='register'><Product Name='net'><Price Duration='1' DurationType='YEAR' Price='5' Currency='USD'/></Product></ProductCategory></ProductType>"
            + "<ProductType Name='DOMAINS'><ProductCategory Name=' Renew '><Product Name='.COM '>"
            + "<Price Duration='1' DurationType='YEAR' Price='14.58' Currency='usd'/><Price Duration='1' DurationType='MONTH' Price='1' Currency='USD'/>"
            + "</Product></ProductCategory><ProductCategory Name='reactivate'><Product Name='org'><Price Duration='1' DurationType='YEAR' Price='9' Currency='USD'/></Product></ProductCategory>"
            + "</ProductType></UserGetPricingResult></CommandResponse>"), "test");
        // Prices for one TLD in two currencies cannot be combined, so reading them throws.
        var mixed = XElement.Parse("<CommandResponse><UserGetPricingResult><ProductType Name='domains'><ProductCategory Name='register'><Product Name='com'>"
            + "<Price Duration='1' DurationType='YEAR' Price='10' Currency='USD'/><Price Duration='2' DurationType='YEAR' Price='10' Currency='EUR'/>"
            + "</Product></ProductCategory></ProductType></UserGetPricingResult></CommandResponse>");

        var com = Assert.Single(pricing);
        // Only the yearly renew price is kept; the monthly price is dropped. The reactivate
        // category adds nothing, so the result holds a single TLD, com.
        Assert.Equal(("com", "USD", 14.58m), (com.Tld, com.Currency, com.Renew[1]));
        // No register category is present, so Register is empty.
        Assert.Empty(com.Register);
        Assert.Throws<NamecheapUnexpectedReplyException>(() => NamecheapPricingReader.Read(mixed, "test"));
    }

    [Fact]
    public void Dates_read_as_utc_unless_they_carry_an_offset()
    {
        // Month/day/year dates are read as UTC midnight. A time written with a narrow no-break
        // space before AM is also accepted.
        Assert.Equal(new DateTimeOffset(2027, 12, 15, 0, 0, 0, TimeSpan.Zero), NamecheapDates.Parse("12/15/2027"));
        Assert.Equal(new DateTimeOffset(2027, 12, 15, 10, 30, 0, TimeSpan.Zero), NamecheapDates.Parse("12/15/2027 10:30\u202FAM"));
        // An ISO date that carries an offset keeps that offset instead of being forced to UTC.
        Assert.Equal(TimeSpan.FromHours(2), NamecheapDates.Parse("2027-12-15T10:30:00+02:00")!.Value.Offset);
        // '15/12/2027' is refused because 15 is not a valid month, and null input gives null.
        Assert.Null(NamecheapDates.Parse("15/12/2027"));
        Assert.Null(NamecheapDates.Parse(null));
    }
}
