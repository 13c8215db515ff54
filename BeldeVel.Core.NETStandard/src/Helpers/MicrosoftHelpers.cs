/*
 * Logs the installed Excel version at info level, read through the Office helper. An empty version
 * and an exception during lookup both log a "could not determine" message with distinct
 * identifiers, and the caller sees no exception from the lookup.
 */
using System.Runtime.Versioning;
using NLog;
using BeldeVel.Core.NETStandard.Logging;
using Marshal = System.Runtime.InteropServices.Marshal;

namespace BeldeVel.Core.NETStandard.Helpers;

public static class MicrosoftHelpers
{
    private static readonly ExtendedLogger _logger = LogManager.LogFactory.GetCurrentClassLogger<ExtendedLogger>();

    public static void LogExcelVersion()
    {
        try
        {
            Office office= new Office();
            string version = office.GetVersion();
            if (!string.IsNullOrEmpty(version)) {
                _logger.InfoExt("{3B954F20-D05E-4E54-828A-53BFA4D3BFE3}", $"Excel: {version}");
            } else {
                _logger.InfoExt("{327AC911-BD63-4FD4-B604-EF45948E4A34}", $"Could not determine Excel version");
            }
        }
        catch (Exception error)
        {
            _logger.InfoExt("{1D3AB606-2A7A-4AD9-8442-7FB27AAE8C2F}", "Could not determine Excel version");
        }
    }

}
