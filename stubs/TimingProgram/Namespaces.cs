/*
 * Stand-in for the timing program's definitions: namespaces of the timing program's (the host's) libraries that
 * 007's files import and that hold nothing they use.
 */
namespace BrivoVik.Core.Definitions.Extensions { }
namespace BrivoVik.Core.Definitions.General { }
namespace BrivoVik.Core.Definitions.MediaSupport { }
namespace BrivoVik.DataAccessLayer.Cache.MongoDB.ModelHelpers { }
namespace BrivoVik.Desktop.Definitions.Events { }
namespace BrivoVik.EndurancePitYellowState.Definitions { }
