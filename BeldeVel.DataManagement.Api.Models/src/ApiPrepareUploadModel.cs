/*
 * Options for preparing an upload: the file name, the attached-file property name, overwrite and
 * auto-download switches, and compression, which defaults to on.
 */
namespace BeldeVel.DataManagement.Api.Models
{
    public class ApiPrepareUploadModel
    {
        public ApiPrepareUploadModel()
        {
        }
        public string? FileName { get; set; }
        public string? CustomPropertyAttachedFileName { get; set; }
        public bool IfSingleOverwriteExisting { get; set; }
        public bool AutoDownload { get; set; }
        public bool UseCompression { get; set; } = true;
    }
}
