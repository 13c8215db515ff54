/*
 * Plain holder for an account's id and name, both nullable.
 */
namespace BeldeVel.DataManagement.Api.Models
{
    public class ApiAccountInformationModel
    {
        public string? Id { get; set; }
        public string? Name { get; set; }
    }
}
