/*
 * Content alignment with three unlabelled members: Center 0, Left 1, Right 2.
 */
using System.ComponentModel.DataAnnotations;

namespace BeldeVel.DataManagement.ApiClientWrapper.Enums
{
    public enum eHorizontalContentAlignment
    {
        Center,
        Left,
        Right
    }
}
