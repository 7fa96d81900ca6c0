using System.Threading.Tasks;

namespace CytaVex.Files;

/// <summary>
/// Shared storage behind a document's StoragePath; the application that writes it implements it.
/// </summary>
public interface ISharedFileStorageService
{
    /// <summary>The live file's path, or null when it cannot be found.</summary>
    Task<string?> ResolveAsync(string storagePath);
    /// <summary>The file's bytes, or null when it cannot be read.</summary>
    Task<byte[]?> ReadAsync(string storagePath);
}
