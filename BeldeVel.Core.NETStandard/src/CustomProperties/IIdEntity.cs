/*
 * Entity whose string identifier can be both read and set.
 */
namespace BeldeVel.Core.NETStandard.CustomProperties;

public interface IIdEntity
{
    string Id { get; set; }
}
