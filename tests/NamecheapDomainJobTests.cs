/*
 * Exercises each job the plugin runs on a registered domain against a scripted transport. Every
 * test queues the replies the plugin should receive, in the order it is expected to ask for them,
 * builds the plugin from that transport, and then checks both the job's result and the parameters
 * of the last request sent. The number and order of queued replies is part of what each test
 * expects. Where a job must stop early, the test counts Sent to show that a refusal or an
 * AlreadyDone answer made no write.
 */
using Hostpanel.Sdk.Plugins.Enums;
using Hostpanel.Sdk.Plugins.Registrar;
using Hostpanel.Sdk.Plugins.Results;
using static Renrelia.Hostpanel.Plugins.Namecheap.Tests.NamecheapTestTransport;

namespace Renrelia.Hostpanel.Plugins.Namecheap.Tests;

/// <summary>One test for each job on a registered domain, through the plugin as the panel builds it.</summary>
public sealed class NamecheapDomainJobTests
{
    /// <summary>
    /// A shared A record for www with a null Id and a TTL of 1800. Tests derive variants from it
    /// with `with`. Its Id therefore stays null unless a test sets one, which is how the read test
    /// expects the server's HostId '5' to be attached.
    /// </summary>
    private static readonly RegistrarDnsRecord Www = new(null, RegistrarDnsRecordType.A, "www", "192.0.2.1", 1800);

    [Fact]
    public async Task Availability_tells_premium_names_and_unsold_tlds()
    {
        // The premium reply carries both premium prices but no currency, yet the expected price is
        // a USD RegistrarPremiumPrice of 1200 to register and 14.58 to renew. The reason is
        // Premium rather than plain availability.
        var premium = new NamecheapTestTransport(Ok(
            "<DomainCheckResult Domain='gold.com' Available='true' ErrorNo='0' IsPremiumName='true' PremiumRegistrationPrice='1200.00' PremiumRenewalPrice='14.58'/>"));
        // Available='false' alone does not decide the reason. With this ErrorNo the expected
        // reason is TldNotSupported, so the plugin must read the error number too.
        var unsold = new NamecheapTestTransport(Ok("<DomainCheckResult Domain='a.xyz' Available='false' ErrorNo='2030280'/>"));

        var offer = (await premium.Plugin().CheckAvailabilityAsync(new(Connection, "gold.com"), default)).Value!;
        var refused = (await unsold.Plugin().CheckAvailabilityAsync(new(Connection, "a.xyz"), default)).Value!;

        Assert.Equal(RegistrarAvailabilityReason.Premium, offer.Reason);
        Assert.Equal(new RegistrarPremiumPrice("USD", 1200m, 14.58m), offer.PremiumPrice);
        Assert.Equal(RegistrarAvailabilityReason.TldNotSupported, refused.Reason);
    }

    [Fact]
    public async Task Nameservers_are_written_only_when_they_differ()
    {
        // The current nameservers are ns1 then ns2. The same reply serves as the read for both
        // transports; only 'changed' also queues a reply for the write.
        var current = Ok("<DomainDNSGetListResult><Nameserver>ns1.a.com</Nameserver><Nameserver>ns2.a.com</Nameserver></DomainDNSGetListResult>");
        var changed = new NamecheapTestTransport(current, Ok("<DomainDNSSetCustomResult Updated='true'/>"));
        var same = new NamecheapTestTransport(current);

        // The request differs from the current list only in order and in the spaces around ns1. It
        // is still written, as 'ns2.a.com,ns1.a.com', so entries are trimmed, the requested order
        // is kept, and a change of order counts as a difference.
        var done = await changed.Plugin().SetNameserversAsync(new(Connection, Example, ["ns2.a.com", " ns1.a.com "]), default);
        // The same names in the same order, differing only in letter case, give AlreadyDone from
        // the single read, so the comparison ignores case.
        var already = await same.Plugin().SetNameserversAsync(new(Connection, Example, ["NS1.a.com", "ns2.a.com"]), default);
        // A blank entry is refused as MissingNameservers. Sent still holds a single request
        // afterwards, so this refusal happens before any request.
        var missing = await same.Plugin().SetNameserversAsync(new(Connection, Example, ["ns1.a.com", " "]), default);

        Assert.Equal(ResultOutcome.Done, done.Outcome);
        Assert.Equal("ns2.a.com,ns1.a.com", changed.Last["Nameservers"]);
        Assert.Equal(ResultOutcome.AlreadyDone, already.Outcome);
        Assert.Equal(RegistrarRefusalReason.MissingNameservers, missing.Reason);
        Assert.Single(same.Sent);
    }

    [Fact]
    public async Task Registrar_lock_and_outgoing_transfer_set_the_lock_the_listing_lacks()
    {
        // The first reply gives the domain's current lock state. Asking for the lock while
        // IsLocked='false' is expected to send LockAction LOCK.
        var unlocked = new NamecheapTestTransport(Account("IsLocked='false'"), Ok("<DomainSetRegistrarLockResult IsSuccess='true'/>"));
        var locked = new NamecheapTestTransport(Account("IsLocked='true'"), Ok("<DomainSetRegistrarLockResult IsSuccess='true'/>"));
        // An empty listing (Listed(0)) means the domain is not in the account, so the lock job
        // answers NotFound.
        var absent = new NamecheapTestTransport(Listed(0));

        Assert.Equal(ResultOutcome.Done, (await unlocked.Plugin().SetRegistrarLockAsync(new(Connection, Example, true), default)).Outcome);
        Assert.Equal("LOCK", unlocked.Last["LockAction"]);
        // An outgoing transfer on a locked domain is expected to release the lock, sending UNLOCK.
        Assert.Equal(ResultOutcome.Done, (await locked.Plugin().InitiateOutgoingTransferAsync(new(Connection, Example), default)).Outcome);
        Assert.Equal("UNLOCK", locked.Last["LockAction"]);
        Assert.Equal(ResultOutcome.NotFound, (await absent.Plugin().SetRegistrarLockAsync(new(Connection, Example, true), default)).Outcome);
    }

    [Fact]
    public async Task Whois_privacy_is_enabled_by_its_id_with_the_registrant_email()
    {
        // Enabling privacy takes three calls in this order. First the domain info supplies the
        // Whoisguard ID 77. Then the contacts supply the registrant email. Finally the enable
        // command is sent carrying both values.
        var guarded = new NamecheapTestTransport(
            Ok("<DomainGetInfoResult><Whoisguard Enabled='false'><ID>77</ID></Whoisguard></DomainGetInfoResult>"),
            Ok($"<DomainContactsResult><Registrant><EmailAddress>{Ana.Email}</EmailAddress></Registrant></DomainContactsResult>"),
            Ok("<WhoisguardEnableResult IsSuccess='true'/>"));
        // With a Whoisguard ID of 0 the expected refusal is Unsupported, and only the info reply
        // is queued for it.
        var unguarded = new NamecheapTestTransport(Ok("<DomainGetInfoResult><Whoisguard Enabled='false'><ID>0</ID></Whoisguard></DomainGetInfoResult>"));

        var enabled = await guarded.Plugin().SetWhoisPrivacyAsync(new(Connection, Example, true), default);
        var refused = await unguarded.Plugin().SetWhoisPrivacyAsync(new(Connection, Example, true), default);

        Assert.Equal(ResultOutcome.Done, enabled.Outcome);
        Assert.Equal("namecheap.whoisguard.enable", guarded.Last["Command"]);
        Assert.Equal("77", guarded.Last["WhoisguardID"]);
        Assert.Equal(Ana.Email, guarded.Last["ForwardedToEmail"]);
        Assert.Equal(RegistrarRefusalReason.Unsupported, refused.Reason);
    }

    [Fact]
    public async Task Contacts_are_read_and_written_unless_the_registrant_already_matches()
    {
        // The registrant reply lists every field of Ana, so reading it must give back a contact
        // equal to Ana. The same reply is also the current state for both writes below.
        var registrant = Ok("<DomainContactsResult><Registrant><FirstName>Ana</FirstName><LastName>Lima</LastName><EmailAddress>ana@example.org</EmailAddress>"
            + "<Phone>+1.5555550100</Phone><Address1>1 Main St</Address1><City>Springfield</City><StateProvince>IL</StateProvince>"
            + "<PostalCode>62701</PostalCode><Country>US</Country></Registrant></DomainContactsResult>");
        var read = new NamecheapTestTransport(registrant);
        var same = new NamecheapTestTransport(registrant);
        var moved = new NamecheapTestTransport(registrant, Ok("<DomainSetContactResult IsSuccess='true'/>"));

        var contact = await read.Plugin().GetContactAsync(new(Connection, Example), default);
        // A last name that differs only by a leading space and letter case counts as the same
        // contact. The result is AlreadyDone, and no write reply is queued.
        var already = await same.Plugin().SetContactAsync(new(Connection, Example, Ana with { LastName = " LIMA" }), default);
        // A new city triggers the write. The AuxBilling role is filled from the same contact,
        // which AuxBillingCity shows.
        var written = await moved.Plugin().SetContactAsync(new(Connection, Example, Ana with { City = "Peoria" }), default);

        Assert.Equal(Ana, contact.Value);
        Assert.Equal(ResultOutcome.AlreadyDone, already.Outcome);
        Assert.Equal(ResultOutcome.Done, written.Outcome);
        Assert.Equal("Peoria", moved.Last["AuxBillingCity"]);
    }

    [Fact]
    public async Task Dns_records_are_read_from_our_dns_only()
    {
        // The zone holds an A host and a URL host. Only the A host is expected back, carrying
        // HostId '5' as its Id, so the URL host is left out of the listing.
        var zone = new NamecheapTestTransport(Ok("<DomainDNSGetHostsResult IsUsingOurDNS='true'>"
            + "<host HostId='5' Name='www' Type='A' Address='192.0.2.1' TTL='1800'/><host HostId='6' Name='@' Type='URL' Address='http://a' TTL='1800'/>"
            + "</DomainDNSGetHostsResult>"));
        // When the zone is not on the registrar's own DNS, the read is refused as NotDelegated
        // instead of giving back an empty list.
        var elsewhere = new NamecheapTestTransport(Ok("<DomainDNSGetHostsResult IsUsingOurDNS='false'/>"));

        var records = await zone.Plugin().GetDnsRecordsAsync(new(Connection, Example), default);
        var refused = await elsewhere.Plugin().GetDnsRecordsAsync(new(Connection, Example), default);

        Assert.Equal([Www with { Id = "5" }], records.Value!);
        Assert.Equal(RegistrarRefusalReason.NotDelegated, refused.Reason);
    }

    [Fact]
    public async Task Dns_record_changes_write_back_the_whole_zone()
    {
        // The zone holds two hosts and EmailType='FWD'. Each change is expected to resend every
        // remaining host, numbered from 1, together with an email type, because the write replaces
        // the whole zone.
        var zone = Ok("<DomainDNSGetHostsResult IsUsingOurDNS='true' EmailType='FWD'>"
            + "<host HostId='5' Name='www' Type='A' Address='192.0.2.1' TTL='1800'/><host HostId='6' Name='@' Type='TXT' Address='v=spf1' TTL='60'/>"
            + "</DomainDNSGetHostsResult>");
        var written = Ok("<DomainDNSSetHostsResult IsSuccess='true'/>");
        var added = new NamecheapTestTransport(zone, written);
        var updated = new NamecheapTestTransport(zone, written);
        var deleted = new NamecheapTestTransport(zone, written);
        // This transport holds only the zone read. It serves both adds below, and Sent proves only
        // one request was made.
        var repeated = new NamecheapTestTransport(zone);
        var mx = Www with { Type = RegistrarDnsRecordType.Mx, Host = "@", Value = "mail.example.com", Priority = 10 };

        // The new MX record is appended as host 3, after the two existing ones. Because an MX
        // record is now present, the email type sent becomes MX in place of FWD.
        Assert.Equal(ResultOutcome.Done, (await added.Plugin().AddDnsRecordAsync(new(Connection, Example, mx), default)).Outcome);
        Assert.Equal(("mail.example.com", "10", "MX"), (added.Last["Address3"], added.Last["MXPref3"], added.Last["EmailType"]));
        // The www record is rewritten in place as host 1 with its new address. The TXT record
        // stays host 2, and the zone's FWD email type is kept.
        Assert.Equal(ResultOutcome.Done, (await updated.Plugin().UpdateDnsRecordAsync(new(Connection, Example, Www, Www with { Value = "192.0.2.9" }), default)).Outcome);
        Assert.Equal(("192.0.2.9", "v=spf1", "FWD"), (updated.Last["Address1"], updated.Last["Address2"], updated.Last["EmailType"]));
        // A trailing dot on the value still matches the stored 192.0.2.1. Once that record is
        // removed, the TXT record becomes host 1 and no host 2 is sent.
        Assert.Equal(ResultOutcome.Done, (await deleted.Plugin().DeleteDnsRecordAsync(new(Connection, Example, Www with { Value = "192.0.2.1." }), default)).Outcome);
        Assert.Equal("TXT", deleted.Last["RecordType1"]);
        Assert.False(deleted.Last.ContainsKey("RecordType2"));
        // A record equal to the existing www apart from its TTL counts as present, so the result
        // is AlreadyDone with no write.
        Assert.Equal(ResultOutcome.AlreadyDone, (await repeated.Plugin().AddDnsRecordAsync(new(Connection, Example, Www with { Ttl = 60 }), default)).Outcome);
        // An Alias record is refused as UnsupportedRecord without a request; Sent still holds only
        // the first call's read.
        Assert.Equal(RegistrarRefusalReason.UnsupportedRecord,
            (await repeated.Plugin().AddDnsRecordAsync(new(Connection, Example, Www with { Type = RegistrarDnsRecordType.Alias }), default)).Reason);
        Assert.Single(repeated.Sent);
    }

    [Fact]
    public async Task Dns_management_moves_the_domain_back_to_our_dns_only()
    {
        // Turning management on for a domain on custom DNS sends setDefault. Turning it off for a
        // domain already on the registrar's DNS is NotSupported, since only the move back is
        // offered.
        var custom = new NamecheapTestTransport(Account("IsOurDNS='false'"), Ok("<DomainDNSSetDefaultResult Updated='true'/>"));
        var ours = new NamecheapTestTransport(Account("IsOurDNS='true'"));

        Assert.Equal(ResultOutcome.Done, (await custom.Plugin().SetDnsManagementAsync(new(Connection, Example, true), default)).Outcome);
        Assert.Equal("namecheap.domains.dns.setDefault", custom.Last["Command"]);
        Assert.Equal(ResultOutcome.NotSupported, (await ours.Plugin().SetDnsManagementAsync(new(Connection, Example, false), default)).Outcome);
    }

    [Fact]
    public async Task Email_forwarding_edits_the_whole_rule_list()
    {
        var rules = Ok("<DomainEmailForwardingResult><Forward mailbox='info'>ana@example.org</Forward></DomainEmailForwardingResult>");
        var written = Ok("<DomainEmailForwardingResult IsSuccess='true'/>");
        NamecheapTestTransport Editing(params string[] answers) => new([Account("IsOurDNS='true'"), rules, .. answers]);
        // Forwarding cannot be turned on while the domain uses other DNS. This transport answers
        // only that account read, and the result is refused as Unsupported.
        var on = new NamecheapTestTransport(Account("IsOurDNS='false'"));
        var off = Editing(written);
        var added = Editing(written);
        var updated = Editing();
        var deleted = Editing(written);
        var plugin = on.Plugin();

        Assert.Equal(RegistrarRefusalReason.Unsupported, (await plugin.SetEmailForwardingAsync(new(Connection, Example, true), default)).Reason);
        // Turning forwarding off writes an empty rule list, so no MailBox1 is sent.
        Assert.Equal(ResultOutcome.Done, (await off.Plugin().SetEmailForwardingAsync(new(Connection, Example, false), default)).Outcome);
        Assert.False(off.Last.ContainsKey("MailBox1"));
        // The new rule's address is cut to its local part, 'sales', and its target is trimmed. It
        // is then appended as rule 2 after info.
        Assert.Equal(ResultOutcome.Done, (await added.Plugin().AddEmailForwardingRuleAsync(
            new(Connection, Example, new("sales@example.com", " bo@example.org ")), default)).Outcome);
        Assert.Equal(("sales", "bo@example.org"), (added.Last["MailBox2"], added.Last["ForwardTo2"]));
        // Updating a mailbox that has no rule answers NotFound, and no write reply is queued.
        Assert.Equal(ResultOutcome.NotFound, (await updated.Plugin().UpdateEmailForwardingRuleAsync(
            new(Connection, Example, new("sales", "bo@example.org")), default)).Outcome);
        Assert.Equal(ResultOutcome.Done, (await deleted.Plugin().DeleteEmailForwardingRuleAsync(new(Connection, Example, "INFO@example.com"), default)).Outcome);
        Assert.False(deleted.Last.ContainsKey("MailBox1"));
    }

    [Fact]
    public async Task Whois_names_the_registrant_and_its_dates()
    {
        // Whois takes two reads: the info for the dates, then the contacts for the registrant. The
        // trimmed organization is named in place of the first name. The month/day/year dates are
        // read as UTC midnight.
        var transport = new NamecheapTestTransport(
            Ok("<DomainGetInfoResult><DomainDetails><CreatedDate>01/02/2024</CreatedDate><ExpiredDate>01/02/2027</ExpiredDate></DomainDetails></DomainGetInfoResult>"),
            Ok("<DomainContactsResult><Registrant><FirstName>Ana</FirstName><OrganizationName> Lima Studio </OrganizationName></Registrant></DomainContactsResult>"));

        var whois = await transport.Plugin().GetWhoisAsync(new(Connection, "example.com"), default);

        Assert.Equal(new RegistrarWhois("Namecheap", "Lima Studio", new(2024, 1, 2, 0, 0, 0, TimeSpan.Zero), new(2027, 1, 2, 0, 0, 0, TimeSpan.Zero)), whois.Value);
    }

    [Fact]
    public async Task Domain_list_pages_with_a_cursor()
    {
        // Both pages report a total of 250. The first page holds one domain yet still gives cursor
        // '2', so the reported total, not the page length, decides whether more pages follow.
        var transport = new NamecheapTestTransport(Listed(250, "<Domain Name='a.com' Expires='03/04/2027'/>"), Listed(250, "<Domain Name='b.com'/>"));
        var plugin = transport.Plugin();

        var first = await plugin.ListDomainsAsync(new(Connection), default);
        // Cursor '3' is sent as Page 3, and that page is expected to be the last, so NextCursor
        // comes back null.
        var last = await plugin.ListDomainsAsync(new(Connection, "3"), default);
        // Only two replies are queued. The negative cursor is refused as NotDelegated.
        var foreign = await plugin.ListDomainsAsync(new(Connection, "-1"), default);

        Assert.Equal(new RegistrarDomain("a.com", "a.com"), first.Value!.Domains[0].Domain);
        Assert.Equal("2", first.Value.NextCursor);
        Assert.Equal("3", transport.Last["Page"]);
        Assert.Null(last.Value!.NextCursor);
        Assert.Equal(RegistrarRefusalReason.NotDelegated, foreign.Reason);
    }

    [Fact]
    public async Task Child_nameservers_are_created_updated_and_deleted_under_the_domain()
    {
        // Each job first reads the account and then looks the nameserver up. 'held' is the lookup
        // reply that supplies the current address for update.
        var held = Ok("<DomainNSInfoResult IP='192.0.2.1'/>");
        // This error reply to the lookup lets create go ahead. The same reply makes delete below
        // answer AlreadyDone.
        var created = new NamecheapTestTransport(Account(""), Error("3019510"), Ok("<DomainNSCreateResult IsSuccess='true'/>"));
        var updated = new NamecheapTestTransport(Account(""), held, Ok("<DomainNSUpdateResult IsSuccess='true'/>"));
        var deleted = new NamecheapTestTransport(Account(""), Error("3019510"));
        var foreign = new NamecheapTestTransport(Account(""));

        Assert.Equal(ResultOutcome.Done, (await created.Plugin().CreateChildNameserverAsync(
            new(Connection, Example, "NS1.Example.com.", ["2001:0db8::1"]), default)).Outcome);
        // The name is lowercased and its trailing dot dropped. The IPv6 address is written in
        // compressed form, so 2001:0db8::1 becomes 2001:db8::1.
        Assert.Equal(("ns1.example.com", "2001:db8::1"), (created.Last["Nameserver"], created.Last["IP"]));
        Assert.Equal(ResultOutcome.Done, (await updated.Plugin().UpdateChildNameserverAsync(
            new(Connection, Example, "ns1.example.com", ["192.0.2.2"]), default)).Outcome);
        // Update sends the address read from the lookup as OldIP next to the new IP.
        Assert.Equal(("192.0.2.1", "192.0.2.2"), (updated.Last["OldIP"], updated.Last["IP"]));
        Assert.Equal(ResultOutcome.AlreadyDone, (await deleted.Plugin().DeleteChildNameserverAsync(new(Connection, Example, "ns1.example.com"), default)).Outcome);
        // A nameserver outside the domain is refused as Unsupported after only the account read.
        Assert.Equal(RegistrarRefusalReason.Unsupported, (await foreign.Plugin().CreateChildNameserverAsync(
            new(Connection, Example, "ns1.other.com", ["192.0.2.1"]), default)).Reason);
    }

    [Fact]
    public async Task Pricing_and_balance_are_read_for_the_account()
    {
        var transport = new NamecheapTestTransport(
            Ok("<UserGetPricingResult><ProductType Name='domains'><ProductCategory Name='register'><Product Name='com'>"
                + "<Price Duration='2' DurationType='YEAR' Price='10.00' AdditionalCost='0.18' Currency='USD'/></Product></ProductCategory></ProductType></UserGetPricingResult>"),
            Ok("<UserGetBalancesResult Currency='usd' AvailableBalance='1,234.50'/>"));
        var plugin = transport.Plugin();

        var pricing = (await plugin.GetTldPricingAsync(new(Connection), default)).Value!;
        var balance = await plugin.GetBalanceAsync(new(Connection), default);

        // The two-year register price adds the fee to the yearly price and multiplies by the
        // years: (10.00 + 0.18) × 2 = 20.36.
        Assert.Equal(20.36m, pricing.Single().Register[2]);
        // The lowercase currency is uppercased, and '1,234.50' is read with its thousands
        // separator as 1234.50.
        Assert.Equal(new RegistrarBalance("USD", 1234.50m), balance.Value);
    }

    [Fact]
    public async Task Cancel_transfer_epp_code_and_auto_renew_are_not_supported()
    {
        var transport = new NamecheapTestTransport();
        var plugin = transport.Plugin();

        Assert.Equal(ResultOutcome.NotSupported, (await plugin.CancelTransferAsync(new(Connection, Example), default)).Outcome);
        Assert.Equal(ResultOutcome.NotSupported, (await plugin.GetEppCodeAsync(new(Connection, Example), default)).Outcome);
        Assert.Equal(ResultOutcome.NotSupported, (await plugin.SetAutoRenewAsync(new(Connection, Example, true), default)).Outcome);
        // None of these three jobs sends a request, so nothing was queued and Sent stays empty.
        Assert.Empty(transport.Sent);
    }

    [Fact]
    public async Task Connection_test_reports_the_account_or_why_not()
    {
        // A listing that reports 3 domains gives Connected, with that count returned as
        // DomainCount.
        var passed = await new NamecheapTestTransport(Listed(3)).Plugin().TestConnectionAsync(new(Connection), default);
        var refused = await new NamecheapTestTransport(Error("1011102")).Plugin().TestConnectionAsync(new(Connection), default);
        // A single null reply is expected to give ConnectionFailed.
        var unreachable = await new NamecheapTestTransport([null]).Plugin().TestConnectionAsync(new(Connection), default);
        // A blank ClientIp is caught before any request, so no reply is queued and the result is
        // MissingCredentials.
        var blank = await new NamecheapTestTransport().Plugin().TestConnectionAsync(new(Connection with { ClientIp = " " }), default);

        Assert.Equal((PanelConnectionOutcome.Connected, 3), (passed.Outcome, passed.DomainCount!.Value));
        Assert.Equal(PanelConnectionOutcome.MissingAccess, refused.Outcome);
        Assert.Equal(PanelConnectionOutcome.ConnectionFailed, unreachable.Outcome);
        Assert.Equal(PanelConnectionOutcome.MissingCredentials, blank.Outcome);
    }
}
