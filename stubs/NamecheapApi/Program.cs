// Stand-in for Namecheap's XML API on localhost, written from the plugin's own calls; not Namecheap's code.
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using NamecheapApi;

var builder = WebApplication.CreateBuilder(new WebApplicationOptions { Args = args, ContentRootPath = AppContext.BaseDirectory });
builder.WebHost.ConfigureKestrel(kestrel =>
    kestrel.ConfigureHttpsDefaults(https => https.ServerCertificate = SelfSignedForLocalhost()));

var settings = builder.Configuration.GetSection("Account").Get<NamecheapStandInSettings>() ?? new NamecheapStandInSettings();
var account = new NamecheapStandIn(settings, TimeProvider.System);

var app = builder.Build();

// The command rides in the query string as well as in the form; the form's wins.
app.MapPost("/xml.response", async (HttpRequest request) =>
{
    var form = (await request.ReadFormAsync()).ToDictionary(field => field.Key, field => field.Value.ToString());
    form.TryAdd("Command", request.Query["Command"].ToString());
    return Results.Content(account.Answer(form).ToString(), "text/xml");
});

app.Run();

// A certificate made at each start, since the plugin only speaks https.
static X509Certificate2 SelfSignedForLocalhost()
{
    using var key = RSA.Create(2048);
    var request = new CertificateRequest("CN=localhost", key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
    var names = new SubjectAlternativeNameBuilder();
    names.AddDnsName("localhost");
    request.CertificateExtensions.Add(names.Build());
    using var certificate = request.CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddYears(1));
    return X509CertificateLoader.LoadPkcs12(certificate.Export(X509ContentType.Pfx), null);
}
