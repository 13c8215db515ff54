/*
 * Three ways an Excel cell coordinate is found, numbered 0 to 2.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace BeldeVel.DataManagement.ApiClientWrapper.Enums
{
    public enum eExcelCellCoordinateCalculationModes
    {
        [Display(Name = "Constant Index")]
        ConstantIndex,
        /// <summary>
        /// Calculated is labelled "Linear Equation", not by its own name.
        /// </summary>
        [Display(Name = "Linear Equation")]
        Calculated,
        [Display(Name = "Text Search")]
        TextSearch
    }
}
