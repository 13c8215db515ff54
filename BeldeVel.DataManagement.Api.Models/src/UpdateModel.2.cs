using System;
using System.Collections.Generic;

namespace BeldeVel.DataManagement.Api.Models;

public class UpdateModel
{
    public String LastModifiedTimeMaxAllowedValue { get; set; }

    public List<ParameterUpdateModel> ParameterUpdates { get; set; }

    /// <summary>
    /// The key defines the collection name, i.e. the qualified endpoint underlying type name (Bob.Entities.SegmentedControl).
    /// </summary>
    public Dictionary<String, List<UpdateModel>> CollectionUpdateModels { get; set; }
}
