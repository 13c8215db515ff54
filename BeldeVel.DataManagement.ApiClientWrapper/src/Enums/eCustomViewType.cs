/*
 * Four custom view kinds numbered 0 to 3 in order; SingleTable and MultiSessionTable get spaced
 * labels, while CID and CGD keep their names.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace BeldeVel.DataManagement.ApiClientWrapper.Enums
{
    public enum eCustomViewType
    {
        [Display(Name = "Single Table")] 
        SingleTable,
        [Display(Name = "Multi Session Table")] 
        MultiSessionTable,
        [Display(Name = "CID")] 
        CID,
        [Display(Name = "CGD")] 
        CGD
    }
}
