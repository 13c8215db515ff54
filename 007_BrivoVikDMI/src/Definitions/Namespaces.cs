/*
 * Namespaces that 007's files import and that hold nothing they use.
 */
namespace BeldeVel.Core.Interfaces { }
namespace BeldeVel.Core.WinForms { }
namespace BeldeVel.DataManagement.DMI.Definitions.Enums { }
namespace BrivoVik.Core.Definitions.Extensions { }
namespace BrivoVik.Core.Definitions.General { }
namespace BrivoVik.Core.Definitions.MediaSupport { }
namespace BrivoVik.DataAccessLayer.Cache.MongoDB.ModelHelpers { }
namespace BrivoVik.Desktop.Definitions.Events { }
namespace BrivoVik.EndurancePitYellowState.Definitions { }
namespace BrivoVik.DMI.Communication { }
namespace BrivoVik.DMI.Dialogs { }
namespace BrivoVik.DMI.ServerMessages { }
