/*
 * Declares the identifying fields of a log record: an id, a software id and a source id.
 */
namespace BeldeVel.Core.NETStandard.Logging;

public interface IRecord
{
    int Id { get; set; }

    string SoftwareId { get; set; }
    
    string SourceId { get; set; }
    
}
