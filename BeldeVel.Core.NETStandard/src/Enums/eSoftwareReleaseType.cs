/*
 * Software release levels, each tagged through SoftwareReleaseTypeAttribute with a label and a
 * style name such as "danger" or "success".
 */
using BeldeVel.Core.NETStandard.Attributes;

namespace BeldeVel.Core.NETStandard.Enums;

public enum eSoftwareReleaseType
{
    [SoftwareReleaseType("Required", "danger")]
    Required = 0,

    [SoftwareReleaseType("Recommended", "warning")]
    Recommended = 1,

    [SoftwareReleaseType("Optional", "success")]
    Optional = 2,

    [SoftwareReleaseType("Beta", "light")]
    Beta = 3,
}
