/*
 * Contract for getting, setting and testing clipboard text and images. Every call takes a silent
 * flag, and both getters may return null.
 */
namespace BeldeVel.Core.NETStandard.Services.Interfaces {
    public interface IClipboardService {
        bool SetImage(object image, bool silent = false);
        bool SetText(string text, object dataFormat, bool silent = false);
        bool ContainsImage(bool silent = false);
        bool ContainsText(object dataFormat, bool silent = false);
        string? GetText(object dataFormat, bool silent = false);
        object? GetImage(bool silent = false);
    }
}
