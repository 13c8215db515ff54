/*
 * Namespaces of this project that 007's files import and that hold nothing they use.
 */
namespace BeldeVel.Core.Interfaces { }
namespace BeldeVel.Core.WinForms { }
namespace BeldeVel.DataManagement.DMI.Definitions.Enums { }
namespace BrivoVik.DMI.Communication { }
namespace BrivoVik.DMI.Dialogs { }
namespace BrivoVik.DMI.ServerMessages { }
