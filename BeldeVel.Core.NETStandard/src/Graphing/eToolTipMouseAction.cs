/*
 * Which mouse action shows a chart tooltip: right click or hover.
 */
using System.ComponentModel.DataAnnotations;

namespace BeldeVel.Core.NETStandard.Graphing {
    public enum eToolTipMouseAction {
        [Display(Name = "Right Click")]
        RightClick,
        [Display(Name = "Hover")]
        Hover
    }
}
