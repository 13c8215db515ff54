/*
 * Operators for custom actions; the only one is value assignment, displayed as "=".
 */
using System.ComponentModel.DataAnnotations;

namespace BeldeVel.Core.NETStandard.Enums;

public enum eCustomActionOperator
{
    [Display(Name = "=")]
    ValueAssignment = 0,
}
