/*
 * Name and value pair of strings; the empty constructor leaves both null until set.
 */
using System;

namespace BeldeVel.DataManagement.Api.Models
{
    public class ParameterUpdateModel
    {
        public ParameterUpdateModel() { }

        public ParameterUpdateModel(string name, string value)
        {
            this.Name = name;
            this.Value = value;
        }

        public String Name { get; set; }

        public String Value { get; set; }
    }
}
