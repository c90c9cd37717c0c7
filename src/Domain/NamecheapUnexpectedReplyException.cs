using System;

namespace Renrelia.Hostpanel.Plugins.Namecheap.Domain;

/// <summary>
///     Raised when Namecheap's answer is not the answer its API promises.
/// </summary>
/// <param name="command">The command the reply was for.</param>
public sealed class NamecheapUnexpectedReplyException(string command)
    : Exception($"The answer of Namecheap to '{command}' is not the answer its API promises.");
