// Stand-in for the hosting panel's plugin SDK: not the panel's code, only what the Namecheap plugin uses.
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;

namespace Hostpanel.Sdk.Base;

/// <summary>The base every registrar plugin derives from; the panel creates it with the plugin's id, configuration and logger.</summary>
public abstract class RegistrarProviderBase
{
    protected RegistrarProviderBase(string pluginId, IConfiguration configuration, ILogger logger)
    {
    }
}
