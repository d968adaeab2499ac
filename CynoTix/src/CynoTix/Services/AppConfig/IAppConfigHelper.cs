using System.Collections.Generic;

namespace CynoTix.Services.AppConfig
{
    /// <summary>
    /// Platform service (DependencyService) that gives the default app config, e.g. apiUrl and
    /// signalRUrl.
    /// </summary>
    public interface IAppConfigHelper
    {
        Dictionary<string, string> GetDefultAppConfig();
    }
}
