// Stand-in for Namecheap's XML API on localhost, written from the plugin's own calls; not Namecheap's code.
using System.Globalization;
using System.Net;
using System.Text;
using System.Xml.Linq;

namespace NamecheapApi;

/// <summary>The one account the stand-in serves, as appsettings.json seeds it.</summary>
public sealed class NamecheapStandInSettings
{
    public string ApiUser { get; set; } = "";
    public string ApiKey { get; set; } = "";
    public string ClientIp { get; set; } = "";
    public string Currency { get; set; } = "USD";
    public decimal Balance { get; set; }

    /// <summary>Per TLD, per category (register, renew, transfer, reactivate): the yearly price.</summary>
    public Dictionary<string, Dictionary<string, NamecheapStandInPrice>> Prices { get; set; } = [];
    public Dictionary<string, NamecheapStandInPremium> Premium { get; set; } = [];
    public List<string> Taken { get; set; } = [];

    /// <summary>Domains at another registrar, with the EPP code that brings each in.</summary>
    public Dictionary<string, string> HeldElsewhere { get; set; } = [];
}

public sealed class NamecheapStandInPrice
{
    public decimal Price { get; set; }
    public decimal AdditionalCost { get; set; }
}

public sealed class NamecheapStandInPremium
{
    public decimal Registration { get; set; }
    public decimal Renewal { get; set; }
}

/// <summary>A refusal, answered as an ERROR with its number.</summary>
internal sealed class NamecheapStandInRefusal(string number, string message) : Exception(message)
{
    public string Number { get; } = number;
}

/// <summary>A domain in the account.</summary>
internal sealed class NamecheapStandInDomain
{
    public required string Name { get; init; }
    public required DateTime Created { get; init; }
    public required DateTime Expires { get; set; }
    public required Dictionary<string, Dictionary<string, string>> Contacts { get; set; }
    public required int WhoisguardId { get; init; }
    public NamecheapStandInPremium? Premium { get; init; }
    public bool Locked { get; set; }
    public bool PrivacyEnabled { get; set; }

    /// <summary>Null while the domain is on Namecheap's own DNS.</summary>
    public List<string>? Nameservers { get; set; }
    public List<XElement> Hosts { get; set; } = [];
    public string EmailType { get; set; } = "";
    public List<(string Mailbox, string ForwardTo)> Forwards { get; set; } = [];
    public Dictionary<string, string> ChildNameservers { get; } = new(StringComparer.OrdinalIgnoreCase);
}

/// <summary>Answers each command from the account's state, which lives in memory.</summary>
internal sealed class NamecheapStandIn(NamecheapStandInSettings settings, TimeProvider time)
{
    // Error numbers, each one the plugin gives the matching meaning.
    private const string NotFound = "2019166";
    private const string HostNotFound = "3019510";
    private const string Unavailable = "3019166";
    private const string TldNotSupported = "2030280";
    private const string ContactInvalid = "2015182";
    private const string NameserverInvalid = "2011168";
    private const string DnsRecordInvalid = "3013288";
    private const string AccessDenied = "1011102";
    private const string CommandNotOpen = "1010101";
    private const string FundsShort = "2033409";

    private static readonly string[] Roles = ["Registrant", "Tech", "Admin", "AuxBilling"];
    private static readonly string[] ContactFields =
        ["FirstName", "LastName", "OrganizationName", "EmailAddress", "Phone", "Address1", "Address2", "City", "StateProvince", "PostalCode", "Country"];
    private static readonly string[] OptionalContactFields = ["OrganizationName", "Address2", "StateProvince"];
    private static readonly string[] DefaultNameservers = ["dns1.default.test", "dns2.default.test"];
    private static readonly string[] RecordTypes = ["A", "AAAA", "CNAME", "MX", "MXE", "TXT", "NS", "URL", "URL301", "FRAME", "CAA", "ALIAS"];

    private readonly object _gate = new();
    private readonly Dictionary<string, NamecheapStandInDomain> _domains = new(StringComparer.OrdinalIgnoreCase);
    private readonly Dictionary<string, string> _transfers = new(StringComparer.OrdinalIgnoreCase);
    private decimal _balance = settings.Balance;
    private int _nextId = 1000;

    public XElement Answer(IReadOnlyDictionary<string, string> form)
    {
        string Field(string name) => form.TryGetValue(name, out var value) ? value.Trim() : "";
        var command = Field("Command");
        lock (_gate)
        {
            try
            {
                if (Field("ApiUser") != settings.ApiUser || Field("ApiKey") != settings.ApiKey || Field("ClientIp") != settings.ClientIp)
                {
                    throw new NamecheapStandInRefusal(AccessDenied, "API user, key or client IP is not the account's.");
                }

                object result = command.ToLowerInvariant() switch
                {
                    "namecheap.domains.check" => Check(Field("DomainList")),
                    "namecheap.domains.create" => Create(Field),
                    "namecheap.domains.getlist" => List(Field),
                    "namecheap.domains.getinfo" => Info(Held(Field("DomainName"))),
                    "namecheap.domains.renew" => Renew(Held(Field("DomainName")), Number(Field("Years"), 1)),
                    "namecheap.domains.reactivate" => Reactivate(Held(Field("DomainName"))),
                    "namecheap.domains.transfer.create" => Transfer(Field("DomainName").ToLowerInvariant(), Field("EPPCode")),
                    "namecheap.domains.transfer.getlist" => Transfers(Field),
                    "namecheap.domains.setregistrarlock" => Lock(Held(Field("DomainName")), Field("LockAction") == "LOCK"),
                    "namecheap.domains.getcontacts" => Contacts(Held(Field("DomainName"))),
                    "namecheap.domains.setcontacts" => SetContacts(Held(Field("DomainName")), Field),
                    "namecheap.domains.dns.getlist" => Nameservers(Split(Field)),
                    "namecheap.domains.dns.setcustom" => SetNameservers(Split(Field), Field("Nameservers"), "DomainDNSSetCustomResult"),
                    "namecheap.domains.dns.setdefault" => SetNameservers(Split(Field), null, "DomainDNSSetDefaultResult"),
                    "namecheap.domains.dns.gethosts" => Hosts(Split(Field)),
                    "namecheap.domains.dns.sethosts" => SetHosts(Split(Field), Field),
                    "namecheap.domains.dns.getemailforwarding" => Forwards(Held(Field("DomainName"))),
                    "namecheap.domains.dns.setemailforwarding" => SetForwards(Held(Field("DomainName")), Field),
                    "namecheap.whoisguard.enable" => Privacy(Field("WhoisguardID"), true),
                    "namecheap.whoisguard.disable" => Privacy(Field("WhoisguardID"), false),
                    "namecheap.users.getpricing" => Pricing(),
                    "namecheap.users.getbalances" => new XElement("UserGetBalancesResult",
                        new XAttribute("Currency", settings.Currency), new XAttribute("AvailableBalance", Money(_balance)),
                        new XAttribute("AccountBalance", Money(_balance))),
                    "namecheap.domains.ns.create" => ChildCreate(Split(Field), Field("Nameserver"), Field("IP")),
                    "namecheap.domains.ns.getinfo" => ChildInfo(Split(Field), Field("Nameserver")),
                    "namecheap.domains.ns.update" => ChildUpdate(Split(Field), Field("Nameserver"), Field("OldIP"), Field("IP")),
                    "namecheap.domains.ns.delete" => ChildDelete(Split(Field), Field("Nameserver")),
                    _ => throw new NamecheapStandInRefusal(CommandNotOpen, $"Unknown command '{command}'."),
                };
                return new XElement("ApiResponse", new XAttribute("Status", "OK"), new XElement("Errors"),
                    new XElement("RequestedCommand", command),
                    new XElement("CommandResponse", new XAttribute("Type", command), result));
            }
            catch (NamecheapStandInRefusal refusal)
            {
                return new XElement("ApiResponse", new XAttribute("Status", "ERROR"),
                    new XElement("Errors", new XElement("Error", new XAttribute("Number", refusal.Number), refusal.Message)),
                    new XElement("RequestedCommand", command));
            }
        }
    }

    private IEnumerable<XElement> Check(string names) =>
        names.Split(',', StringSplitOptions.TrimEntries | StringSplitOptions.RemoveEmptyEntries).Select(name =>
        {
            name = name.ToLowerInvariant();
            if (!settings.Prices.ContainsKey(TldOf(name)))
            {
                return new XElement("DomainCheckResult", new XAttribute("Domain", name), new XAttribute("Available", false),
                    new XAttribute("ErrorNo", TldNotSupported), new XAttribute("Description", "TLD is not supported."));
            }

            var available = !IsTaken(name);
            var premium = available ? settings.Premium.GetValueOrDefault(name) : null;
            return new XElement("DomainCheckResult", new XAttribute("Domain", name), new XAttribute("Available", available),
                new XAttribute("ErrorNo", 0), new XAttribute("IsPremiumName", premium is not null),
                premium is null ? null : new XAttribute("PremiumRegistrationPrice", Money(premium.Registration)),
                premium is null ? null : new XAttribute("PremiumRenewalPrice", Money(premium.Renewal)));
        }).ToList();

    private XElement Create(Func<string, string> field)
    {
        var name = field("DomainName").ToLowerInvariant();
        var years = Number(field("Years"), 1);
        var yearly = PriceOf(name, "register");
        if (IsTaken(name))
        {
            throw new NamecheapStandInRefusal(Unavailable, $"{name} is not available.");
        }

        var contacts = ContactsOf(field);
        var nameservers = field("Nameservers").Length == 0 ? null : NameserversOf(field("Nameservers"));
        var premium = settings.Premium.GetValueOrDefault(name);
        var charged = Charge(premium is null ? yearly * years : premium.Registration + premium.Renewal * (years - 1));
        var today = Today();
        var domain = new NamecheapStandInDomain
        {
            Name = name, Created = today, Expires = today.AddYears(years), Contacts = contacts, WhoisguardId = ++_nextId,
            Premium = premium, Nameservers = nameservers, PrivacyEnabled = field("WGEnabled") == "yes",
        };
        _domains[name] = domain;
        return new XElement("DomainCreateResult", new XAttribute("Domain", name), new XAttribute("Registered", true),
            new XAttribute("ChargedAmount", Money(charged)), new XAttribute("DomainID", domain.WhoisguardId),
            new XAttribute("WhoisguardEnable", domain.PrivacyEnabled));
    }

    private IEnumerable<XElement> List(Func<string, string> field)
    {
        var matched = _domains.Values.Where(domain => domain.Name.Contains(field("SearchTerm"), StringComparison.OrdinalIgnoreCase))
            .OrderBy(domain => domain.Name, StringComparer.Ordinal).ToList();
        var (page, size) = (Number(field("Page"), 1), Number(field("PageSize"), 20));
        return
        [
            new XElement("DomainGetListResult", matched.Skip((page - 1) * size).Take(size).Select(domain => new XElement("Domain",
                new XAttribute("ID", domain.WhoisguardId), new XAttribute("Name", domain.Name),
                new XAttribute("User", settings.ApiUser), new XAttribute("Created", Date(domain.Created)),
                new XAttribute("Expires", Date(domain.Expires)), new XAttribute("IsExpired", IsExpired(domain)),
                new XAttribute("IsLocked", domain.Locked), new XAttribute("AutoRenew", false),
                new XAttribute("WhoisGuard", domain.PrivacyEnabled ? "ENABLED" : "NOTALLOTED"),
                new XAttribute("IsOurDNS", domain.Nameservers is null)))),
            Paging(matched.Count, page, size),
        ];
    }

    private static XElement Info(NamecheapStandInDomain domain) =>
        new("DomainGetInfoResult", new XAttribute("DomainName", domain.Name), new XAttribute("Status", "Ok"),
            new XElement("DomainDetails", new XElement("CreatedDate", Date(domain.Created)), new XElement("ExpiredDate", Date(domain.Expires))),
            new XElement("Whoisguard", new XAttribute("Enabled", domain.PrivacyEnabled), new XElement("ID", domain.WhoisguardId)),
            new XElement("DnsDetails", new XAttribute("ProviderType", domain.Nameservers is null ? "FREE" : "CUSTOM")));

    private XElement Renew(NamecheapStandInDomain domain, int years)
    {
        var charged = Charge((domain.Premium?.Renewal ?? PriceOf(domain.Name, "renew")) * years);
        domain.Expires = domain.Expires.AddYears(years);
        return new XElement("DomainRenewResult", new XAttribute("DomainName", domain.Name), new XAttribute("Renew", true),
            new XAttribute("ChargedAmount", Money(charged)),
            new XElement("DomainDetails", new XElement("ExpiredDate", Date(domain.Expires))));
    }

    private XElement Reactivate(NamecheapStandInDomain domain)
    {
        if (!IsExpired(domain))
        {
            throw new NamecheapStandInRefusal("4019166", $"{domain.Name} has not expired.");
        }

        var charged = Charge(PriceOf(domain.Name, "reactivate"));
        domain.Expires = Today().AddYears(1);
        return new XElement("DomainReactivateResult", new XAttribute("Domain", domain.Name), new XAttribute("IsSuccess", true),
            new XAttribute("ChargedAmount", Money(charged)));
    }

    /// <summary>A domain held elsewhere comes in with its own code; with another code the transfer is cancelled.</summary>
    private XElement Transfer(string name, string wireCode)
    {
        var yearly = PriceOf(name, "transfer");
        if (!settings.HeldElsewhere.TryGetValue(name, out var code))
        {
            throw new NamecheapStandInRefusal(_domains.ContainsKey(name) ? Unavailable : NotFound, $"{name} is not held at another registrar.");
        }

        // The plugin base64s a code that is not plain ASCII letters and digits.
        var given = wireCode.StartsWith("base64:", StringComparison.Ordinal)
            ? Encoding.UTF8.GetString(Convert.FromBase64String(wireCode["base64:".Length..]))
            : wireCode;
        var charged = Charge(yearly);
        _transfers[name] = given == code ? "INPROGRESS" : "CANCELLED";
        return new XElement("DomainTransferCreateResult", new XAttribute("DomainName", name), new XAttribute("Transfer", true),
            new XAttribute("TransferID", ++_nextId), new XAttribute("StatusID", _transfers[name]), new XAttribute("ChargedAmount", Money(charged)));
    }

    private IEnumerable<XElement> Transfers(Func<string, string> field)
    {
        var listType = field("ListType").ToUpperInvariant();
        var matched = _transfers
            .Where(transfer => (listType is "" or "ALL" || transfer.Value == listType)
                && transfer.Key.Contains(field("SearchTerm"), StringComparison.OrdinalIgnoreCase))
            .OrderBy(transfer => transfer.Key, StringComparer.Ordinal).ToList();
        var (page, size) = (Number(field("Page"), 1), Number(field("PageSize"), 20));
        return
        [
            new XElement("TransferGetListResult", matched.Skip((page - 1) * size).Take(size).Select(transfer => new XElement("Transfer",
                new XAttribute("DomainName", transfer.Key), new XAttribute("Status", transfer.Value)))),
            Paging(matched.Count, page, size),
        ];
    }

    private static XElement Lock(NamecheapStandInDomain domain, bool locked)
    {
        domain.Locked = locked;
        return Success("DomainSetRegistrarLockResult", domain);
    }

    private static XElement Contacts(NamecheapStandInDomain domain) =>
        new("DomainContactsResult", new XAttribute("Domain", domain.Name), Roles.Select(role =>
            new XElement(role, ContactFields.Select(name => new XElement(name, domain.Contacts[role][name])))));

    private static XElement SetContacts(NamecheapStandInDomain domain, Func<string, string> field)
    {
        domain.Contacts = ContactsOf(field);
        return Success("DomainSetContactResult", domain);
    }

    private static XElement Nameservers(NamecheapStandInDomain domain) =>
        new("DomainDNSGetListResult", new XAttribute("Domain", domain.Name), new XAttribute("IsUsingOurDNS", domain.Nameservers is null),
            (domain.Nameservers ?? [.. DefaultNameservers]).Select(server => new XElement("Nameserver", server)));

    /// <summary>A list of servers is the custom set; none puts the domain back on Namecheap's own DNS.</summary>
    private static XElement SetNameservers(NamecheapStandInDomain domain, string? servers, string result)
    {
        domain.Nameservers = servers is null ? null : NameserversOf(servers);
        return new XElement(result, new XAttribute("Domain", domain.Name), new XAttribute("Updated", true));
    }

    private static XElement Hosts(NamecheapStandInDomain domain) =>
        new("DomainDNSGetHostsResult", new XAttribute("Domain", domain.Name), new XAttribute("EmailType", domain.EmailType),
            new XAttribute("IsUsingOurDNS", domain.Nameservers is null), domain.Hosts);

    /// <summary>The numbered fields replace the whole zone, and each host gets a new id.</summary>
    private XElement SetHosts(NamecheapStandInDomain domain, Func<string, string> field)
    {
        var hosts = new List<XElement>();
        for (var index = 1; field("HostName" + index).Length > 0; index++)
        {
            var type = field("RecordType" + index).ToUpperInvariant();
            var ttl = Number(field("TTL" + index), 1800);
            if (!RecordTypes.Contains(type) || ttl is < 60 or > 60000 || field("Address" + index).Length == 0)
            {
                throw new NamecheapStandInRefusal(DnsRecordInvalid, $"Host record {index} is not valid.");
            }

            hosts.Add(new XElement("host", new XAttribute("HostId", ++_nextId), new XAttribute("Name", field("HostName" + index)),
                new XAttribute("Type", type), new XAttribute("Address", field("Address" + index)),
                new XAttribute("MXPref", Number(field("MXPref" + index), 10)), new XAttribute("TTL", ttl)));
        }

        domain.Hosts = hosts;
        domain.EmailType = field("EmailType").Length > 0 ? field("EmailType") : domain.EmailType;
        return Success("DomainDNSSetHostsResult", domain);
    }

    private static XElement Forwards(NamecheapStandInDomain domain) =>
        new("DomainEmailForwardingResult", new XAttribute("Domain", domain.Name), domain.Forwards.Select(forward =>
            new XElement("Forward", new XAttribute("mailbox", forward.Mailbox), forward.ForwardTo)));

    private static XElement SetForwards(NamecheapStandInDomain domain, Func<string, string> field)
    {
        domain.Forwards = [];
        for (var index = 1; field("MailBox" + index).Length > 0; index++)
        {
            domain.Forwards.Add((field("MailBox" + index), field("ForwardTo" + index)));
        }

        return Success("DomainEmailForwardingResult", domain);
    }

    /// <summary>
    /// Only the WhoisGuard id is read, so enabling works without the ForwardedToEmail value that
    /// Namecheap's whoisguard.enable requires.
    /// </summary>
    private XElement Privacy(string id, bool enabled)
    {
        var domain = _domains.Values.FirstOrDefault(held => held.WhoisguardId.ToString(CultureInfo.InvariantCulture) == id)
            ?? throw new NamecheapStandInRefusal(NotFound, $"No WhoisGuard {id}.");
        domain.PrivacyEnabled = enabled;
        return new XElement(enabled ? "WhoisguardEnableResult" : "WhoisguardDisableResult",
            new XAttribute("DomainName", domain.Name), new XAttribute("IsSuccess", true));
    }

    /// <summary>Every TLD's yearly price, for each period the category sells.</summary>
    private XElement Pricing() =>
        new("UserGetPricingResult", new XElement("ProductType", new XAttribute("Name", "domains"),
            new[] { "register", "renew", "transfer", "reactivate" }.Select(category => new XElement("ProductCategory",
                new XAttribute("Name", category),
                settings.Prices.Where(tld => tld.Value.ContainsKey(category)).Select(tld => new XElement("Product",
                    new XAttribute("Name", tld.Key),
                    Enumerable.Range(1, category is "register" or "renew" ? 10 : 1).Select(years => new XElement("Price",
                        new XAttribute("Duration", years), new XAttribute("DurationType", "YEAR"),
                        new XAttribute("Price", Money(tld.Value[category].Price)),
                        new XAttribute("AdditionalCost", Money(tld.Value[category].AdditionalCost)),
                        new XAttribute("Currency", settings.Currency)))))))));

    private static XElement ChildCreate(NamecheapStandInDomain domain, string host, string ip)
    {
        if (!host.EndsWith("." + domain.Name, StringComparison.OrdinalIgnoreCase))
        {
            throw new NamecheapStandInRefusal(NameserverInvalid, $"{host} is not under {domain.Name}.");
        }

        domain.ChildNameservers[host] = AddressOf(ip);
        return ChildResult("DomainNSCreateResult", domain, host, true);
    }

    private static XElement ChildInfo(NamecheapStandInDomain domain, string host) =>
        new("DomainNSInfoResult", new XAttribute("Domain", domain.Name), new XAttribute("Nameserver", host),
            new XAttribute("IP", Child(domain, host)));

    private static XElement ChildUpdate(NamecheapStandInDomain domain, string host, string oldIp, string ip)
    {
        if (Child(domain, host) != AddressOf(oldIp))
        {
            throw new NamecheapStandInRefusal(NameserverInvalid, $"{host} does not hold {oldIp}.");
        }

        domain.ChildNameservers[host] = AddressOf(ip);
        return ChildResult("DomainNSUpdateResult", domain, host, false);
    }

    private static XElement ChildDelete(NamecheapStandInDomain domain, string host)
    {
        Child(domain, host);
        domain.ChildNameservers.Remove(host);
        return ChildResult("DomainNSDeleteResult", domain, host, false);
    }

    private static string Child(NamecheapStandInDomain domain, string host) =>
        domain.ChildNameservers.GetValueOrDefault(host) ?? throw new NamecheapStandInRefusal(HostNotFound, $"No nameserver {host}.");

    private static XElement ChildResult(string result, NamecheapStandInDomain domain, string host, bool withAddress) =>
        new(result, new XAttribute("Domain", domain.Name), new XAttribute("Nameserver", host),
            withAddress ? new XAttribute("IP", domain.ChildNameservers[host]) : null, new XAttribute("IsSuccess", true));

    private static string AddressOf(string ip) => IPAddress.TryParse(ip, out var address)
        ? address.ToString()
        : throw new NamecheapStandInRefusal(NameserverInvalid, $"{ip} is not an IP address.");

    private NamecheapStandInDomain Held(string name) =>
        _domains.GetValueOrDefault(name) ?? throw new NamecheapStandInRefusal(NotFound, $"{name} is not in this account.");

    private NamecheapStandInDomain Split(Func<string, string> field) => Held(field("SLD") + "." + field("TLD"));

    private bool IsTaken(string name) =>
        _domains.ContainsKey(name) || settings.Taken.Contains(name) || settings.HeldElsewhere.ContainsKey(name);

    private bool IsExpired(NamecheapStandInDomain domain) => domain.Expires < Today();

    private DateTime Today() => time.GetUtcNow().UtcDateTime.Date;

    /// <summary>The price of one year, with its additional cost.</summary>
    private decimal PriceOf(string name, string category) =>
        settings.Prices.GetValueOrDefault(TldOf(name))?.GetValueOrDefault(category) is { } price
            ? price.Price + price.AdditionalCost
            : throw new NamecheapStandInRefusal(TldNotSupported, $"{TldOf(name)} is not sold for {category}.");

    private decimal Charge(decimal amount)
    {
        if (amount > _balance)
        {
            throw new NamecheapStandInRefusal(FundsShort, "The balance does not cover this order.");
        }

        _balance -= amount;
        return amount;
    }

    /// <summary>The four role blocks, each with every field Namecheap asks of a contact.</summary>
    private static Dictionary<string, Dictionary<string, string>> ContactsOf(Func<string, string> field) =>
        Roles.ToDictionary(role => role, role =>
        {
            var contact = ContactFields.ToDictionary(name => name, name => field(role + name));
            return contact.All(entry => entry.Value.Length > 0 || OptionalContactFields.Contains(entry.Key))
                ? contact
                : throw new NamecheapStandInRefusal(ContactInvalid, $"The {role} contact is not complete.");
        });

    private static List<string> NameserversOf(string servers)
    {
        var list = servers.Split(',', StringSplitOptions.TrimEntries).ToList();
        return list.All(server => Uri.CheckHostName(server) == UriHostNameType.Dns && server.Contains('.'))
            ? list
            : throw new NamecheapStandInRefusal(NameserverInvalid, $"'{servers}' is not a list of host names.");
    }

    private static XElement Success(string result, NamecheapStandInDomain domain) =>
        new(result, new XAttribute("Domain", domain.Name), new XAttribute("IsSuccess", true));

    private static XElement Paging(int total, int page, int size) =>
        new("Paging", new XElement("TotalItems", total), new XElement("CurrentPage", page), new XElement("PageSize", size));

    private static string TldOf(string name) => name[(name.IndexOf('.') + 1)..];

    private static int Number(string text, int fallback) =>
        int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out var number) ? number : fallback;

    private static string Money(decimal amount) => amount.ToString("0.00", CultureInfo.InvariantCulture);

    private static string Date(DateTime date) => date.ToString("MM/dd/yyyy", CultureInfo.InvariantCulture);
}
