/*
 * A tyre-set pressure adjustment holds a reference back to its tyre set. The collection-item
 * variant adds nothing.
 */
namespace BeldeVel.DataManagement.Api.Models {

    public class ApiTyreSetPressureAdjustmentModel : ApiEntityModel {
        public ApiTyreSetModel TyreSet { get; set; }
    }
    public class ApiTyreSetPressureAdjustmentCollectionItemModel : ApiEntityModel { }
}
