using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Hostpanel.Sdk.Plugins.Http;
using Hostpanel.Sdk.Plugins.Provisioning;
using Renrelia.Hostpanel.Plugins.Namecheap.Domain;
using Renrelia.Hostpanel.Plugins.Namecheap.Infrastructure.Configuration;
using Renrelia.Hostpanel.Plugins.Namecheap.Infrastructure.Xml;

namespace Renrelia.Hostpanel.Plugins.Namecheap.Infrastructure;

/// <summary>Carries one command from the plugin to Namecheap and returns the answer it wrote back.</summary>
/// <remarks>
/// <para>A command goes out as a POST: the command name rides in the query string, and the credentials, the command and its arguments travel together as the form body.</para>
/// </remarks>
internal sealed class NamecheapRequestSender {
    private readonly IPanelTransport _transport;
    private readonly PluginHttp _http = new(TimeProvider.System);

    /// <summary>Creates the sender over the transport that hands out already-configured HTTP clients.</summary>
    public NamecheapRequestSender(IPanelTransport transport) {
        _transport = transport;
    }

    /// <summary>Carries a command to Namecheap and returns the parsed answer.</summary>
    public async Task<NamecheapResponse> SendAsync(NamecheapConnection connection, string command, Dictionary<string, string> parameters, CancellationToken ct) {
        // The caller's arguments are copied first and the credential fields are set after, so a
        // caller key with the same name is overwritten. UserName always repeats ApiUser. The
        // ordinal comparer keeps keys that differ only in case apart.
        var fields = new Dictionary<string, string>(parameters, StringComparer.Ordinal) {
            [NamecheapFields.ApiUser] = connection.ApiUser,
            [NamecheapFields.ApiKey] = connection.ApiKey,
            [NamecheapFields.UserName] = connection.ApiUser,
            [NamecheapFields.ClientIp] = connection.ClientIp,
            [NamecheapFields.Command] = command
        };

        // The command is escaped for the query string and also travels unescaped in the form body.
        var requestUri = new Uri($"{connection.Endpoint}?Command={Uri.EscapeDataString(command)}");
        HttpClient client = _transport.CreateClient();
        using var request = new HttpRequestMessage(HttpMethod.Post, requestUri) {
            Content = new FormUrlEncodedContent(fields)
        };

        try {
            using HttpResponseMessage response = await _http.SendAsync(client, request, NamecheapResponseLimit.Deadline, ct);
            PluginHttp.EnsureFinalHost(response, requestUri);
            response.EnsureSuccessStatusCode();

            // The body is read whole into memory, capped at NamecheapResponseLimit.Max, or 32 MiB.
            byte[] body = await _http.ReadBoundedAsync(response, NamecheapResponseLimit.Max, NamecheapResponseLimit.Deadline, ct);
            using var reader = new StreamReader(new MemoryStream(body));
            return NamecheapResponseReader.Read(reader, command);
        } catch (PluginHttpException ex) when (ex.Fault is PluginHttpFault.Timeout or PluginHttpFault.Transport) {
            throw new NamecheapUnexpectedReplyException(command);
        }
    }
}
