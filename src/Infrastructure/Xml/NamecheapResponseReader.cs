using System.Xml;
using System.Xml.Linq;
using Renrelia.Hostpanel.Plugins.Namecheap.Domain;
using Renrelia.Hostpanel.Plugins.Namecheap.Infrastructure.Configuration;

namespace Renrelia.Hostpanel.Plugins.Namecheap.Infrastructure.Xml;

/// <summary>
/// Reads the Namecheap reply envelope: the status, the provider error number and
/// the command's own response element. One reader for every command.
/// </summary>
internal static class NamecheapResponseReader
{
    // The root element every command answers inside.
    private const string RootName = "ApiResponse";

    // The envelope's success indicator: OK, or ERROR for a failing call.
    private const string StatusAttribute = "Status";
    private const string OkStatus = "OK";
    private const string ErrorStatus = "ERROR";
    private const string ErrorsName = "Errors";
    private const string ErrorName = "Error";

    // The attribute of the Error element carrying the provider code.
    private const string ErrorNumberAttribute = "Number";
    private const string CommandResponseName = "CommandResponse";
    private const string UnknownErrorNumber = "0";

    // A longer error number is not trusted and reads as unknown.
    private const int MaxErrorNumberLength = 10;

    /// <exception cref="NamecheapUnexpectedReplyException">The body is not a readable response.</exception>
    public static NamecheapResponse Read(TextReader body, string command)
    {
        XElement root;
        string? status;
        // Malformed XML ends in the same unexpected-reply exception as a wrong root or status. The
        // exception for a missing root is not an XmlException and passes through the catch
        // unchanged.
        try
        {
            using var reader = XmlReader.Create(body, NewSettings());
            root = XDocument.Load(reader).Root
                ?? throw new NamecheapUnexpectedReplyException(command);
        }
        catch (XmlException)
        {
            throw new NamecheapUnexpectedReplyException(command);
        }
        if (!string.Equals(root.Name.LocalName, RootName, StringComparison.OrdinalIgnoreCase))
        {
            throw new NamecheapUnexpectedReplyException(command);
        }
        status = root.Attr(StatusAttribute);
        if (string.Equals(status, ErrorStatus, StringComparison.OrdinalIgnoreCase))
        {
            // A refusal answers with the provider's error number and no command body.
            return new NamecheapResponse(ReadErrorNumber(root), null);
        }
        // Any status other than OK or ERROR, including a missing one, is an unexpected reply.
        if (!string.Equals(status, OkStatus, StringComparison.OrdinalIgnoreCase))
        {
            throw new NamecheapUnexpectedReplyException(command);
        }
        // An OK reply without a CommandResponse element yields a null command response rather than
        // an exception.
        return new NamecheapResponse(null, root.Child(CommandResponseName));
    }

    /// <summary>
    /// A document over 32 × 1024 × 1024 = 33,554,432 characters fails to load with an XmlException,
    /// which reads as an unexpected reply.
    /// </summary>
    private static XmlReaderSettings NewSettings() => new()
    {
        // Replies carry no DTD; prohibiting it closes the entity attack surface.
        DtdProcessing = DtdProcessing.Prohibit,
        XmlResolver = null,
        MaxCharactersInDocument = NamecheapResponseLimit.Max,
    };

    private static string? ReadErrorNumber(XElement root)
    {
        // Only the first Error element is read. Signs count as non-digits, so "-1" reads as "0".
        var number = root.Child(ErrorsName)?.Child(ErrorName)?.Attr(ErrorNumberAttribute)?.Trim();
        if (string.IsNullOrEmpty(number) || number.Length > MaxErrorNumberLength
            || !number.All(char.IsAsciiDigit))
        {
            // No usable number: the call still refused, so it answers with the
            // unknown error number rather than an exception.
            return UnknownErrorNumber;
        }
        return number;
    }
}
