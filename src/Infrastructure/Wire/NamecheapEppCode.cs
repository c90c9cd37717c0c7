using System.Linq;
using System.Text;
using Renrelia.Hostpanel.Plugins.Namecheap.Infrastructure.Configuration;

namespace Renrelia.Hostpanel.Plugins.Namecheap.Infrastructure.Wire;

/// <summary>
/// How an EPP code is carried over the wire.
/// </summary>
/// <remarks>
/// A code made only of ASCII letters and digits is sent as it is. Anything
/// else is base64'd whole and prefixed, so no character of the code has to be
/// checked or refused.
/// </remarks>
internal static class NamecheapEppCode
{
    /// <summary>The form the domain is transferred with.</summary>
    public static string ToWire(string code)
    {
        // Letters and digits outside ASCII, accented ones included, fail this test, so such a code
        // goes out base64'd from its UTF-8 bytes.
        return code.All(char.IsAsciiLetterOrDigit)
            ? code
            : NamecheapFields.Base64Prefix + Convert.ToBase64String(Encoding.UTF8.GetBytes(code));
    }
}
