// Stand-in for the hosting panel's plugin SDK: not the panel's code, only what the Namecheap plugin uses.
using Hostpanel.Sdk.Plugins.Enums;

namespace Hostpanel.Sdk.Plugins.Provisioning;

/// <summary>The panel's outbound HTTP: every client a plugin sends with comes from here.</summary>
public interface IPanelTransport
{
    HttpClient CreateClient();
}

/// <summary>What a connection test found: connected with the account's domain count, or why not.</summary>
public sealed record PanelConnectionTestResult(PanelConnectionOutcome Outcome, int? DomainCount = null)
{
    public static PanelConnectionTestResult Connected(int domainCount) => new(PanelConnectionOutcome.Connected, domainCount);

    public static PanelConnectionTestResult Failed(PanelConnectionOutcome outcome) => new(outcome);
}
