// Stand-in for the hosting panel's plugin SDK: not the panel's code, only what the Namecheap plugin uses.
namespace Hostpanel.Sdk.Plugins.Http;

/// <summary>What went wrong with a plugin's HTTP exchange.</summary>
public enum PluginHttpFault
{
    Timeout,
    Transport,
    Redirected,
    TooLarge,
}

public sealed class PluginHttpException(PluginHttpFault fault, Exception? inner = null)
    : Exception($"The HTTP exchange failed: {fault}.", inner)
{
    public PluginHttpFault Fault { get; } = fault;
}

/// <summary>Sends and reads with a deadline of its own, beside the caller's cancellation.</summary>
public sealed class PluginHttp(TimeProvider time)
{
    public Task<HttpResponseMessage> SendAsync(HttpClient client, HttpRequestMessage request, TimeSpan deadline, CancellationToken ct) =>
        WithinAsync(token => client.SendAsync(request, HttpCompletionOption.ResponseHeadersRead, token), deadline, ct);

    /// <summary>Throws when the answer came from another host than the one asked, as after a redirect.</summary>
    public static void EnsureFinalHost(HttpResponseMessage response, Uri requestUri)
    {
        var final = response.RequestMessage?.RequestUri;
        if (final is not null && !string.Equals(final.Host, requestUri.Host, StringComparison.OrdinalIgnoreCase))
        {
            throw new PluginHttpException(PluginHttpFault.Redirected);
        }
    }

    /// <summary>The whole body, refused once it runs past maxBytes.</summary>
    public Task<byte[]> ReadBoundedAsync(HttpResponseMessage response, int maxBytes, TimeSpan deadline, CancellationToken ct) =>
        WithinAsync(async token =>
        {
            if (response.Content.Headers.ContentLength > maxBytes)
            {
                throw new PluginHttpException(PluginHttpFault.TooLarge);
            }

            await using var stream = await response.Content.ReadAsStreamAsync(token);
            using var body = new MemoryStream();
            var chunk = new byte[81920];
            int read;
            while ((read = await stream.ReadAsync(chunk, token)) > 0)
            {
                if (body.Length + read > maxBytes)
                {
                    throw new PluginHttpException(PluginHttpFault.TooLarge);
                }

                body.Write(chunk, 0, read);
            }

            return body.ToArray();
        }, deadline, ct);

    private async Task<T> WithinAsync<T>(Func<CancellationToken, Task<T>> work, TimeSpan deadline, CancellationToken ct)
    {
        using var expiry = new CancellationTokenSource(deadline, time);
        using var linked = CancellationTokenSource.CreateLinkedTokenSource(ct, expiry.Token);
        try
        {
            return await work(linked.Token);
        }
        catch (OperationCanceledException exception) when (!ct.IsCancellationRequested)
        {
            throw new PluginHttpException(PluginHttpFault.Timeout, exception);
        }
        catch (HttpRequestException exception)
        {
            throw new PluginHttpException(PluginHttpFault.Transport, exception);
        }
    }
}
