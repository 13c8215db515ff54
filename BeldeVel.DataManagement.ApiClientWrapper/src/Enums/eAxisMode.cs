/*
 * Axis range modes from Auto 0 to WithinXOfMax 3, with no labels.
 */
using System.ComponentModel.DataAnnotations;

namespace BeldeVel.DataManagement.ApiClientWrapper.Enums
{
    public enum eAxisMode
    {
        Auto,
        Manual,
        WithinXOfMin,
        WithinXOfMax
    }
}
