/*
 * Where a custom column's combo box gets its items: the view model or the row.
 */
using System.ComponentModel.DataAnnotations;

namespace BeldeVel.Core.NETStandard.Enums;

public enum eCustomColumnComboBoxDataSource
{
    [Display(Name = "ViewModel")]
    ViewModel = 0,

    [Display(Name = "Row")]
    Row = 1,
}
