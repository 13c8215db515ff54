/*
 * Entity exposing a string identifier that callers can only read.
 */
namespace BeldeVel.Core.NETStandard.CustomProperties;

public interface IReadOnlyIdEntity
{
    string Id { get; }
}
