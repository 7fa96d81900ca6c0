/*
 * Contract of the document store: upload, read, version and delete files, list them by owner or
 * through a filtered page, count stranded rows and open one.
 */
using CytaVex.Enums;
using CytaVex.Files.Dtos;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using File = CytaVex.Domain.File;

namespace CytaVex.Files;

public interface IFilesService
{
    Task<string?> GetFileNameById(Guid id);
    Task<File?> GetFile(Guid id);
    Task<File> UploadFile(string fileName, byte[] content);
    Task<bool> DeleteFile(Guid id);
    Task<File> UpdateAsync(File file);
    Task<List<FileVersionDto>> GetVersionsAsync(Guid fileId);
    /// <summary>
    /// Tests show that unchanged bytes for a known key return the existing row untouched, while new
    /// bytes archive the old ones as a version.
    /// </summary>
    Task<File> ArchiveGeneratedAsync(string fileKey, Module module, Guid? moduleId, string documentType, string name, byte[] content, string contentType);
    Task<File> CreateAsync(File file);
    Task<List<File>> GetAllFileByProject(Guid projectId);
    Task<List<File>> GetAllFileBySupplier(Guid supplierId);
    Task<List<File>> GetAllSettingsFile();
    Task<List<File>> GetAllFileByModuleAndId(Module module, Guid id);
    Task<List<File>> GetAllFileByClient(Guid clientId);
    Task<PagedDocumentsDto> GetPagedDocumentsAsync(PagedDocumentsRequestDto input);
    Task<List<DocumentItemDto>> GetAllDocumentsAsync();
    Task<List<DocumentItemDto>> GetExpiringAsync(int withinDays = 30);
    Task<byte[]?> GetContentAsync(Guid id);
    Task<int> CountStrandedDocumentsAsync();
    /// <summary>
    /// Tests expect false for an unknown id and for a row with neither bytes nor a StoragePath.
    /// </summary>
    Task<bool> OpenFileById(Guid id);
}
