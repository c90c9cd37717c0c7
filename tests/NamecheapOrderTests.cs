/*
 * Checks the order jobs against scripted replies: availability, register, transfer, renew, the
 * active check and restore. Each test asserts the order the plugin answers with and the parameters
 * of its last request. The active check walks several reads in a fixed sequence, so the queued
 * replies spell out that sequence. The final test queues nothing and requires Sent to stay empty,
 * showing that bad names, year counts, attributes, contacts and credentials are refused before any
 * request is made.
 */
using Hostpanel.Sdk.Plugins.Enums;
using Hostpanel.Sdk.Plugins.Registrar;
using Hostpanel.Sdk.Plugins.Results;
using static Renrelia.Hostpanel.Plugins.Namecheap.Tests.NamecheapTestTransport;

namespace Renrelia.Hostpanel.Plugins.Namecheap.Tests;

public sealed class NamecheapOrderTests
{
    [Fact]
    public async Task Availability_is_read_from_the_check()
    {
        var transport = new NamecheapTestTransport(Ok("<DomainCheckResult Domain=\"example.com\" Available=\"true\" ErrorNo=\"0\" IsPremiumName=\"false\"/>"));

        var result = await transport.Plugin().CheckAvailabilityAsync(new(Connection, "example.com"), default);

        Assert.True(result.Value!.Available);
        Assert.Equal("namecheap.domains.check", transport.Last["Command"]);
        // The domain is sent whole in DomainList, not split into its labels.
        Assert.Equal("example.com", transport.Last["DomainList"]);
    }

    [Fact]
    public async Task Register_sends_the_four_roles_and_answers_an_active_order()
    {
        var transport = new NamecheapTestTransport(Ok("<DomainCreateResult Domain=\"example.com\" Registered=\"true\"/>"));
        // Only the admin role is overridden. AdminFirstName takes Bo, while the other roles fall
        // back to the registrant Ana, which AuxBillingFirstName shows.
        var admin = Ana with { FirstName = "Bo" };

        var result = await transport.Plugin().RegisterAsync(
            new(Connection, "example.com", 2, true, ["ns1.host.net", "ns2.host.net"], Ana) { RoleContacts = new(Admin: admin) }, default);

        // The order's reference is the domain name itself, and no expiry is given at registration.
        Assert.Equal(new RegistrarOrder(RegistrarOrderStatus.Active, "example.com", null), result.Value);
        Assert.Equal("2", transport.Last["Years"]);
        Assert.Equal("ns1.host.net,ns2.host.net", transport.Last["Nameservers"]);
        Assert.Equal("Bo", transport.Last["AdminFirstName"]);
        Assert.Equal("Ana", transport.Last["AuxBillingFirstName"]);
    }

    [Fact]
    public async Task Transfer_sends_the_code_and_answers_a_pending_order()
    {
        var transport = new NamecheapTestTransport(Ok("<DomainTransferCreateResult DomainName=\"example.com\" Transfer=\"true\"/>"));

        var result = await transport.Plugin().TransferAsync(new(Connection, "example.com", "Ab12", false), default);

        // An accepted transfer is Pending, not Active. The code goes out unchanged because it is
        // only ASCII letters and digits.
        Assert.Equal(RegistrarOrderStatus.Pending, result.Value!.Status);
        Assert.Equal("Ab12", transport.Last["EPPCode"]);
    }

    [Fact]
    public async Task Renew_answers_the_new_expiry()
    {
        var transport = new NamecheapTestTransport(Ok(
            "<DomainRenewResult DomainName=\"example.com\" Renew=\"true\"><DomainDetails><ExpiredDate>12/15/2029</ExpiredDate></DomainDetails></DomainRenewResult>"));

        // Renewal keeps the caller's RegistrarRef, 'ref-1', and reads the 12/15/2029 expiry as UTC
        // midnight.
        var result = await transport.Plugin().RenewAsync(new(Connection, Example with { RegistrarRef = "ref-1" }, 3), default);

        Assert.Equal(new RegistrarOrder(RegistrarOrderStatus.Active, "ref-1", new DateTimeOffset(2029, 12, 15, 0, 0, 0, TimeSpan.Zero)), result.Value);
        Assert.Equal("3", transport.Last["Years"]);
    }

    [Fact]
    public async Task Active_check_follows_the_account_then_the_transfers()
    {
        // The lookups come in a fixed order: the account listing, then in-progress transfers, then
        // cancelled transfers. An expired listing entry gives Expired, an in-progress transfer
        // gives Pending, a cancelled one gives Failed, and nothing anywhere gives NotFound.
        var expired = new NamecheapTestTransport(Listed(1, "<Domain Name=\"example.com\" Expires=\"01/02/2026\" IsExpired=\"true\"/>"));
        var pending = new NamecheapTestTransport(Listed(0), Ok("<TransferGetListResult><Transfer DomainName=\"example.com\"/></TransferGetListResult>"));
        var failed = new NamecheapTestTransport(Listed(0), Ok("<TransferGetListResult/>"), Ok("<TransferGetListResult><Transfer DomainName=\"example.com\"/></TransferGetListResult>"));
        var unknown = new NamecheapTestTransport(Listed(0), Ok("<TransferGetListResult/>"), Ok("<TransferGetListResult/>"));

        Assert.Equal(RegistrarOrderStatus.Expired, (await expired.Plugin().CheckDomainActiveAsync(new(Connection, Example), default)).Value!.Status);
        Assert.Equal(RegistrarOrderStatus.Pending, (await pending.Plugin().CheckDomainActiveAsync(new(Connection, Example), default)).Value!.Status);
        Assert.Equal("INPROGRESS", pending.Last["ListType"]);
        Assert.Equal(RegistrarOrderStatus.Failed, (await failed.Plugin().CheckDomainActiveAsync(new(Connection, Example), default)).Value!.Status);
        Assert.Equal("CANCELLED", failed.Last["ListType"]);
        Assert.Equal(ResultOutcome.NotFound, (await unknown.Plugin().CheckDomainActiveAsync(new(Connection, Example), default)).Outcome);
    }

    [Fact]
    public async Task Restore_reactivates_only_an_expired_domain()
    {
        // Reactivation is sent only when the listing marks the domain expired. An active domain
        // just returns its listed expiry, and Sent shows no second request.
        var expired = new NamecheapTestTransport(
            Listed(1, "<Domain Name=\"example.com\" IsExpired=\"true\"/>"),
            Ok("<DomainReactivateResult Domain=\"example.com\" IsSuccess=\"true\"/>"));
        var active = new NamecheapTestTransport(Listed(1, "<Domain Name=\"example.com\" Expires=\"12/15/2027\" IsExpired=\"false\"/>"));

        var restored = await expired.Plugin().RestoreDomainAsync(new(Connection, Example), default);
        var untouched = await active.Plugin().RestoreDomainAsync(new(Connection, Example), default);

        Assert.Equal(RegistrarOrderStatus.Active, restored.Value!.Status);
        Assert.Equal("namecheap.domains.reactivate", expired.Last["Command"]);
        Assert.Equal(new DateTimeOffset(2027, 12, 15, 0, 0, 0, TimeSpan.Zero), untouched.Value!.ExpiresAt);
        Assert.Single(active.Sent);
    }

    [Fact]
    public async Task Orders_that_cannot_go_through_are_refused_before_any_request()
    {
        var transport = new NamecheapTestTransport();
        var plugin = transport.Plugin();
        // A blank phone makes this contact incomplete; it is used for the billing role below.
        var incomplete = Ana with { Phone = " " };

        // 'no_dot' is refused as DomainUnavailable because a single label cannot be split into a
        // name and a suffix. 'a..com' below is refused for its empty label.
        Assert.Equal(RegistrarRefusalReason.DomainUnavailable, (await plugin.CheckAvailabilityAsync(new(Connection, "no_dot"), default)).Reason);
        Assert.Equal(RegistrarRefusalReason.DomainUnavailable, (await plugin.RegisterAsync(new(Connection, "a..com", 1, false, [], Ana), default)).Reason);
        // A period of 11 years is outside what is accepted. Extended attributes of any kind are
        // also refused as Unsupported.
        Assert.Equal(RegistrarRefusalReason.Unsupported, (await plugin.RegisterAsync(new(Connection, "example.com", 11, false, [], Ana), default)).Reason);
        Assert.Equal(RegistrarRefusalReason.Unsupported, (await plugin.RegisterAsync(
            new(Connection, "example.com", 1, false, [], Ana) { ExtendedAttributes = new Dictionary<string, string> { ["x"] = "y" } }, default)).Reason);
        // Each role contact is checked, not just the registrant, so an incomplete billing contact
        // is enough to refuse as MissingContactInfo.
        Assert.Equal(RegistrarRefusalReason.MissingContactInfo, (await plugin.RegisterAsync(
            new(Connection, "example.com", 1, false, [], Ana) { RoleContacts = new(Billing: incomplete) }, default)).Reason);
        // Renewing for 0 years is refused as Unsupported, and an empty API key is refused as
        // NoAccess.
        Assert.Equal(RegistrarRefusalReason.Unsupported, (await plugin.RenewAsync(new(Connection, Example, 0), default)).Reason);
        Assert.Equal(RegistrarRefusalReason.NoAccess, (await plugin.TransferAsync(new(Connection with { ApiKey = "" }, "example.com", "x", false), default)).Reason);
        Assert.Empty(transport.Sent);
    }
}
