using System.Net;
using Hostpanel.Sdk.Plugins.Provisioning;
using Hostpanel.Sdk.Plugins.Registrar;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging.Abstractions;
using Renrelia.Hostpanel.Plugins.Namecheap.Application;

namespace Renrelia.Hostpanel.Plugins.Namecheap.Tests;

/// <summary>
/// The panel's transport for a test: each request is answered with the next Namecheap-shaped body the
/// test gave (a null one fails as an unreachable host), and the form the plugin sent is kept.
/// </summary>
internal sealed class NamecheapTestTransport(params string?[] answers) : HttpMessageHandler, IPanelTransport
{
    public static readonly RegistrarConnection Connection = new("user", "key", "127.0.0.1", "https://localhost/xml.response", false);

    public static readonly RegistrarDomain Example = new("example.com");

    public static readonly RegistrarContact Ana = new(
        "Ana", "Lima", null, "ana@example.org", "+1.5555550100", "1 Main St", null, "Springfield", "IL", "62701", "US");

    private readonly Queue<string?> _answers = new(answers);

    public List<Dictionary<string, string>> Sent { get; } = [];

    /// <summary>The form of the last request, as the plugin sent it.</summary>
    public Dictionary<string, string> Last => Sent[^1];

    /// <summary>The commands sent, in order.</summary>
    public IEnumerable<string> Commands => Sent.Select(form => form["Command"]);

    public static string Ok(string result) =>
        $"<ApiResponse Status=\"OK\"><CommandResponse>{result}</CommandResponse></ApiResponse>";

    public static string Error(string number) =>
        $"<ApiResponse Status=\"ERROR\"><Errors><Error Number=\"{number}\">refused</Error></Errors></ApiResponse>";

    /// <summary>A getList page holding the one domain entry given, as FindDomainAsync looks for it.</summary>
    public static string Account(string attributes) => Listed(1, $"<Domain Name='example.com' {attributes}/>");

    /// <summary>A getList page holding the given domain entries, and the total it reports.</summary>
    public static string Listed(int total, params string[] domains) =>
        Ok($"<DomainGetListResult>{string.Concat(domains)}</DomainGetListResult><Paging><TotalItems>{total}</TotalItems></Paging>");

    /// <summary>The plugin built as the panel builds it, over this transport.</summary>
    public NamecheapRegistrarPlugin Plugin() =>
        new(new ConfigurationBuilder().Build(), NullLogger<NamecheapRegistrarPlugin>.Instance, this);

    public HttpClient CreateClient() => new(this, disposeHandler: false);

    protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken ct)
    {
        var body = await request.Content!.ReadAsStringAsync(ct);
        Sent.Add(body.Split('&').Select(pair => pair.Split('='))
            .ToDictionary(pair => WebUtility.UrlDecode(pair[0]), pair => WebUtility.UrlDecode(pair[1])));
        var answer = _answers.Dequeue() ?? throw new HttpRequestException("The host cannot be reached.");
        return new HttpResponseMessage(HttpStatusCode.OK) { Content = new StringContent(answer), RequestMessage = request };
    }
}
