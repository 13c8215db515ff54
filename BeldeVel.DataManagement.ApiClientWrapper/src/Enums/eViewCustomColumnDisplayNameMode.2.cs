/*
 * Whether a custom column's display name is Bound or Constant; Bound is 0.
 */
using System.ComponentModel.DataAnnotations;

namespace BeldeVel.DataManagement.ApiClientWrapper.Enums
{
    public enum eViewCustomColumnDisplayNameMode
    {
        Bound,
        Constant
    }
}
