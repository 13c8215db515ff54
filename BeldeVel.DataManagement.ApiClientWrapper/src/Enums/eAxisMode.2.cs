/*
 * Four axis range modes, without the Display names most enums here carry.
 */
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
