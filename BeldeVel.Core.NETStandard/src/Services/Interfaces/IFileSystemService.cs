namespace BeldeVel.Core.NETStandard.Services.Interfaces {
    public interface IFileSystemService {
        string RootFilePath { get; }

        string SaveText(string filename, string text);
        string LoadText(string filename);
    }
}
