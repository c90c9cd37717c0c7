using System.Xml.Linq;
using Renrelia.Hostpanel.Plugins.Namecheap.Domain;

namespace Renrelia.Hostpanel.Plugins.Namecheap.Infrastructure.Xml;

/// <summary>
/// One decoded Namecheap reply: the provider's error number and the command's
/// own response element.
/// </summary>
/// <param name="ErrorNumber">
/// Provider error number as printed. Null when the call succeeded; "0" when the
/// provider answered ERROR without a readable error number.
/// </param>
internal sealed record NamecheapResponse(string? ErrorNumber, XElement? CommandResponse);
