namespace BeldeVel.Core.NETStandard.Logging;

/// <summary>The logger of BeldeVel.Core, under the namespace that this library's files import.</summary>
public class ExtendedLogger : BeldeVel.Core.Logging.ExtendedLogger { }
