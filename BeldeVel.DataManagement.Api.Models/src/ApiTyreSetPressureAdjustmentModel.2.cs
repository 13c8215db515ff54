/*
 * Entity model whose only addition is a reference to a tyre set.
 */
namespace BeldeVel.DataManagement.Api.Models
{
    /* Generated File */
    public class ApiTyreSetPressureAdjustmentModel : ApiEntityModel
    {
        public ApiTyreSetModel TyreSet { get; set; }
    }
}
