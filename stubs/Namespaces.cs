// Stand-in: namespaces of the maker's other libraries that files of 004/005 name in `using` lines only.
// No type from them is used, so each stays empty; this file is compiled into 004 and 005.
namespace BeldeVel.Domain { }
namespace BeldeVel.Core.Serialization { }
namespace BeldeVel.Core.Models { }
namespace BeldeVel.Core.Network.EntityResolving { }
namespace BeldeVel.Core.Extensions { }
namespace BeldeVel.Core.Interface { }
namespace BeldeVel.Core.Random { }
namespace BeldeVel.DataManagement.Api.Models.Events { }
namespace BeldeVel.DataManagement.Api.Models.Progress { }
namespace BeldeVel.DataManagement.Api.Models.IssueList { }
namespace BeldeVel.DataManagement.ApiClientWrapper.DifferenceDetails { }
namespace BeldeVel.DataManagement.Client.Config { }
namespace BeldeVel.DataManagement.Client.Authentication.Interfaces { }
namespace BeldeVel.DataManagement.Client.Authentication.Enums { }
namespace BeldeVel.DataManagement.Client.Authentication.Controllers { }
namespace BeldeVel.DataManagement.Client.Authentication.Models { }
