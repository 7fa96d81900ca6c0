/*
 * Stores and serves file records through a repository, where each logical document is one current
 * row with a null ParentFileId and its older versions are child rows pointing at it. UpdateAsync
 * copies the stored row into a new child row whenever the content changes, then raises the current
 * row's version; ArchiveGeneratedAsync builds on this for generated documents looked up by
 * FileKey. The listing methods read only current rows through Current(), project them to DTOs and
 * fill owner names through the optional resolver. Bytes come from the row itself or from optional
 * shared storage, and every write is followed by CommitAsync.
 */
using Microsoft.EntityFrameworkCore;
using CytaVex.Domain;
using CytaVex.Enums;
using CytaVex.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CytaVex.Files.Dtos;
using File = CytaVex.Domain.File;

namespace CytaVex.Files;

public class FilesService : CrudAppServiceBase<File, FileDto, Guid> , IFilesService
{
    /// <summary>
    /// Optional; when null, owner names are left unset.
    /// </summary>
    private readonly IFileOwnerNameResolver? _ownerNameResolver;
    /// <summary>
    /// Optional; when null, StoragePath is ignored when reading or opening content.
    /// </summary>
    private readonly ISharedFileStorageService? _sharedStorage;

    public FilesService(IRepository<File, Guid> repository, IUnitOfWork unitOfWork,
                    ICurrentUser currentUser, ICurrentCompany currentCompany,
                    IFileOwnerNameResolver? ownerNameResolver = null,
                    ISharedFileStorageService? sharedStorage = null)
        : base(repository, unitOfWork, currentUser, currentCompany)
    {
        _ownerNameResolver = ownerNameResolver;
        _sharedStorage = sharedStorage;
    }
    /// <summary>
    /// Any exception from the lookup or its result yields null instead of propagating.
    /// </summary>
    public async Task<string?> GetFileNameById(Guid id)
    {
        try 
        {
            var file = await Repository.GetAsync(id);
            return file.FileName;
        }
        catch (Exception)
        {
            return null;
        }
    }
    public async Task<File?> GetFile(Guid id)
    {
        try
        {
            return await Repository.GetAsync(id);
        }
        catch (Exception)
        {
            return null;
        }
    }

    /// <summary>
    /// Sets only the name and bytes; Version keeps its default, which readers lift to at least 1
    /// through Math.Max.
    /// </summary>
    public async Task<File> UploadFile(string fileName, byte[] content)
    {
        var file = new File
        {
            FileName = fileName,
            Content = content
        };
        var inserted = await Repository.InsertAsync(file);
        await CommitAsync();
        return inserted;
    }
    /// <summary>
    /// Any exception from the delete or the commit gives false. Child version rows of a deleted row
    /// are not touched here.
    /// </summary>
    public async Task<bool> DeleteFile(Guid id)
    {

        try
        {
            await Repository.DeleteAsync(id);
            await CommitAsync();
            return true;
        }
        catch (Exception)
        {
            return false;
        }
    }

    /// <summary>
    /// Current rows only: snapshot rows always carry their parent's id, so they are excluded.
    /// </summary>
    private IQueryable<File> Current()
        => Repository.GetAll().Where(f => f.ParentFileId == null);

    public async Task<File> UpdateAsync(File file)
    {
        // The stored row is read untracked, so it holds the values from before this update and
        // stays separate from the instance being saved.
        var current = await Repository.GetAll().AsNoTracking().FirstOrDefaultAsync(f => f.Id == file.Id);
        // A snapshot is taken only when the new bytes are non-empty and differ from the stored
        // ones; null or empty content never creates a version.
        if (current is not null && file.Content is { Length: > 0 } && !SameContent(current.Content, file.Content))
        {
            // Versions below 1 count as 1. A stored version 0 or 1 gives a snapshot v1 and a new
            // version 2; a stored version 3 gives a snapshot with FileKey "key:v3" and a new
            // version 4.
            var previous = Math.Max(1, current.Version);

            await Repository.InsertAsync(new File
            {
                Id = Guid.NewGuid(),
                ParentFileId = current.Id,
                Version = previous,
                Name = current.Name,
                FileName = current.FileName,
                FileKey = $"{current.FileKey}:v{previous}",
                ContentType = current.ContentType,
                Url = current.Url,
                Length = current.Length,
                Content = current.Content,
                Module = current.Module,
                ModuleId = current.ModuleId,
                DocumentType = current.DocumentType,
                ExpiryDate = current.ExpiryDate
            });

            file.Version = previous + 1;
            file.Length = file.Content.LongLength;
            // The snapshot keeps the old Url, and the updated row starts without one.
            file.Url = string.Empty;
        }
        else if (current is not null)
        {
            // When content is unchanged, the caller's Version is replaced by the stored one,
            // raised to at least 1.
            file.Version = Math.Max(1, current.Version);
        }

        await Repository.UpdateAsync(file);
        await CommitAsync();
        return file;
    }

    /// <summary>
    /// A null on either side counts as different, so two null arrays are not treated as the same
    /// content.
    /// </summary>
    private static bool SameContent(byte[]? left, byte[]? right)
        => left is not null && right is not null && left.AsSpan().SequenceEqual(right);

    public async Task<List<FileVersionDto>> GetVersionsAsync(Guid fileId)
    {
        // Only metadata columns are selected, so version listings never load Content.
        var rows = await Repository.GetAll()
            .AsNoTracking()
            .Where(f => f.Id == fileId || f.ParentFileId == fileId)
            .Select(f => new
            {
                f.Id,
                f.ParentFileId,
                f.Version,
                f.FileName,
                f.ContentType,
                f.Length,
                f.CreationTime,
                f.LastModificationTime
            })
            .ToListAsync();

        // The current row sorts first, then snapshots from newest to oldest version. FiledAt is
        // the last edit time for the current row and the snapshot's creation time for older
        // versions.
        return rows
            .Select(f => new FileVersionDto
            {
                Id = f.Id,
                Version = Math.Max(1, f.Version),
                FileName = f.FileName,
                ContentType = f.ContentType,
                Length = f.Length,
                IsCurrent = f.ParentFileId == null,
                FiledAt = f.ParentFileId == null ? f.LastModificationTime ?? f.CreationTime : f.CreationTime
            })
            .OrderByDescending(v => v.IsCurrent)
            .ThenByDescending(v => v.Version)
            .ToList();
    }

    /// <summary>
    /// Creates version 1 when no current row has this key, returns the existing row unchanged when
    /// the bytes are identical, and otherwise goes through UpdateAsync so the previous bytes become
    /// a snapshot.
    /// </summary>
    public async Task<File> ArchiveGeneratedAsync(string fileKey, Module module, Guid? moduleId, string documentType, string name, byte[] content, string contentType)
    {
        var current = await Current().FirstOrDefaultAsync(f => f.FileKey == fileKey);
        if (current is null)
        {
            return await CreateAsync(new File
            {
                Id = Guid.NewGuid(),
                Name = name,
                FileName = name,
                FileKey = fileKey,
                ContentType = contentType,
                Url = string.Empty,
                Length = content.LongLength,
                Content = content,
                Module = module,
                ModuleId = moduleId,
                DocumentType = documentType,
                Version = 1
            });
        }

        if (SameContent(current.Content, content))
            return current;

        // Changing the tracked row before UpdateAsync is safe for versioning because UpdateAsync
        // compares against a fresh untracked read, which still returns the old bytes.
        current.Content = content;
        current.Length = content.LongLength;
        current.Name = name;
        current.FileName = name;
        return await UpdateAsync(current);
    }

    /// <summary>
    /// Inserts the entity as given and commits; no version or key defaults are applied.
    /// </summary>
    public async Task<File> CreateAsync(File file)
    {
        var inserted = await Repository.InsertAsync(file);
        await CommitAsync();
        return inserted;
    }
    public async Task<List<File>> GetAllFileByProject(Guid projectId)
    {

        return await Current()
            .Where(f => f.Module == Module.Project && f.ModuleId == projectId)
            .ToListAsync();
    }

    public async Task<List<File>> GetAllFileBySupplier(Guid supplierId)
    {

        return await Current()
            .Where(f => f.Module == Module.Supplier && f.ModuleId == supplierId)
            .ToListAsync();
    }
    public async Task<List<File>> GetAllSettingsFile()
    {
        return await Current()
            .Where(f => f.Module == Module.Settings)
            .ToListAsync();
    }
    /// <summary>
    /// Generic form of the module filters above, restricted to current rows.
    /// </summary>
    public async Task<List<File>> GetAllFileByModuleAndId(Module module,Guid id)
    {

        return await Current()
            .Where(f => f.Module == module && f.ModuleId == id)
            .ToListAsync();
    }

    public async Task<PagedDocumentsDto> GetPagedDocumentsAsync(PagedDocumentsRequestDto input)
    {
        // All filters work on current rows only, so snapshots never appear in the listing.
        var query = Current().AsNoTracking();

        // Search by filename / display name
        if (!string.IsNullOrWhiteSpace(input.Search))
        {
            var search = input.Search.Trim();
            query = query.Where(f =>
                (f.FileName ?? "").Contains(search) ||
                (f.Name ?? "").Contains(search));
        }

        // Filter by module
        if (!string.IsNullOrWhiteSpace(input.ModuleKey))
        {
            // "General" means a null module or any module not listed in ModuleKeyMap. An unknown
            // key matches no map entry, which leaves an empty list and returns no rows.
            if (input.ModuleKey == "General")
            {
                var named = ModuleKeyMap.Select(p => (Module?)p.Module).ToList();
                query = query.Where(f => f.Module == null || !named.Contains(f.Module));
            }
            else
            {
                var wanted = ModuleKeyMap.Where(p => p.Key == input.ModuleKey)
                                         .Select(p => (Module?)p.Module)
                                         .ToList();
                query = query.Where(f => wanted.Contains(f.Module));
            }
        }

        // Filter by document type
        if (!string.IsNullOrWhiteSpace(input.DocumentType))
        {
            // "None" matches a null, empty or literal "None" type, the same values that the option
            // list at the end shows as "None".
            query = input.DocumentType == "None"
                ? query.Where(f => f.DocumentType == null || f.DocumentType == "" || f.DocumentType == "None")
                : query.Where(f => f.DocumentType == input.DocumentType);
        }

        // Sorting
        query = input.Sort switch
        {
            "DateAscending" => query.OrderBy(f => f.CreationTime),
            "NameAscending" => query.OrderBy(f => f.FileName),
            "NameDescending" => query.OrderByDescending(f => f.FileName),
            "SizeDescending" => query.OrderByDescending(f => f.Length),
            _ => query.OrderByDescending(f => f.CreationTime)
        };

        // Counted before paging, so TotalCount is the filtered total rather than the page size.
        var totalCount = await query.CountAsync();

        // IsLocalOnly flags rows that report a positive length but hold neither bytes nor a
        // storage path.
        var items = await query
            .Skip(input.SkipCount)
            .Take(input.MaxResultCount)
            .Select(f => new DocumentItemDto
            {
                Id = f.Id,
                Name = f.Name,
                FileName = f.FileName,
                ContentType = f.ContentType,
                DocumentType = f.DocumentType,
                Length = f.Length,
                Version = f.Version,
                Url = f.Url,
                Module = f.Module,
                ModuleId = f.ModuleId,
                CreationTime = f.CreationTime,
                ExpiryDate = f.ExpiryDate,
                IsLocalOnly = f.Content == null && f.StoragePath == null && f.Length > 0
            })
            .ToListAsync();

        await FillOwnerNamesAsync(items);

        // Stat card aggregates — one pass over all current documents.
        var monthStart = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1);
        // Grouping on a constant puts every current row into one group, so a single query returns
        // the count, total size and this month's count. With no rows there is no group,
        // FirstOrDefault gives null and the values default to 0. These figures ignore search and
        // filters.
        var aggregates = await Current().AsNoTracking()
            .GroupBy(_ => 1)
            .Select(g => new
            {
                Count = g.Count(),
                Size = g.Sum(f => (long?)f.Length),
                Month = g.Count(f => f.CreationTime >= monthStart)
            })
            .FirstOrDefaultAsync();

        // Modules and document types present among current documents.
        var presence = await Current().AsNoTracking()
            .Select(f => new { f.Module, f.DocumentType })
            .Distinct()
            .ToListAsync();

        // For a module missing from ModuleKeyMap, FirstOrDefault returns a default tuple whose Key
        // is null, so the module is listed as "General", as a null module is.
        return new PagedDocumentsDto
        {
            Items = items,
            TotalCount = totalCount,
            StoreCount = aggregates?.Count ?? 0,
            StoreSize = aggregates?.Size ?? 0,
            MonthCount = aggregates?.Month ?? 0,
            ModuleKeys = presence.Select(f => f.Module)
                .Distinct()
                .Select(module => ModuleKeyMap
                    .FirstOrDefault(p => p.Module == module).Key ?? "General")
                .Distinct()
                .OrderBy(key => key)
                .ToList(),
            DocumentTypes = presence.Select(f => f.DocumentType)
                .Distinct()
                .Select(type => string.IsNullOrWhiteSpace(type) ? "None" : type)
                .Distinct()
                .OrderBy(type => type)
                .ToList()
        };

    }

    /// <summary>
    /// Single mapping between modules and filter keys, used both for filtering and for the option
    /// list; adding an entry here moves that module's files out of "General".
    /// </summary>
    private static readonly (Module Module, string Key)[] ModuleKeyMap =
    {
        (Module.Project, "Projects"),
        (Module.Client, "Clients"),
        (Module.Supplier, "Suppliers"),
        (Module.Cashier, "Cashier"),
        (Module.Settings, "Settings"),
        (Module.Employee, "Employees"),
        (Module.Invoice, "Invoices"),
        (Module.Company, "Company"),
        (Module.Lease, "Leases"),
        (Module.Unit, "Units"),
        (Module.Reserve, "Reserves"),
    };

    /// <summary>
    /// Resolves the name of each document's owning record through the
    /// owner name resolver, grouped by module.
    /// </summary>
    private async Task FillOwnerNamesAsync(List<DocumentItemDto> files)
    {
        if (_ownerNameResolver is null)
            return;

        // Builds one batch of distinct owner ids per module, so the resolver is called once per
        // page. For example, two files on project A and one on project B give {Project: [A, B]}.
        var owners = files
            .Where(f => f.ModuleId.HasValue && f.Module.HasValue)
            .GroupBy(f => f.Module!.Value)
            .ToDictionary(
                group => group.Key,
                group => (IReadOnlyCollection<Guid>)group
                    .Select(f => f.ModuleId!.Value)
                    .Distinct()
                    .ToList());

        // Returns without calling the resolver when no file has both a module and an owner id.
        if (owners.Count == 0)
            return;

        var names = await _ownerNameResolver.GetOwnerNamesAsync(owners);

        foreach (var file in files.Where(f => f.ModuleId.HasValue && f.Module.HasValue))
        {
            // Owners the resolver did not return are left with a null name.
            file.OwnerName = names.GetValueOrDefault((file.Module!.Value, file.ModuleId!.Value));
        }
    }

    public async Task<List<DocumentItemDto>> GetAllDocumentsAsync()
    {
        var files = await Current()
            .AsNoTracking()
            .OrderByDescending(f => f.CreationTime)
            .Select(f => new DocumentItemDto
            {
                Id = f.Id,
                Name = f.Name,
                FileName = f.FileName,
                ContentType = f.ContentType,
                DocumentType = f.DocumentType,
                Length = f.Length,
                Url = f.Url,
                Module = f.Module,
                ModuleId = f.ModuleId,
                CreationTime = f.CreationTime,
                ExpiryDate = f.ExpiryDate,
                IsLocalOnly = f.Content == null && f.StoragePath == null && f.Length > 0
            })
            .ToListAsync();

        await FillOwnerNamesAsync(files);
        return files;
    }

    public async Task<List<DocumentItemDto>> GetExpiringAsync(int withinDays = 30)
    {
        // Adding one day and comparing with "<" includes the whole cutoff day. With no lower
        // bound, documents that have already expired are returned too, earliest first.
        var cutoff = DateTime.Today.AddDays(withinDays);
        var files = await Current()
            .Where(f => f.ExpiryDate != null && f.ExpiryDate < cutoff.AddDays(1))
            .OrderBy(f => f.ExpiryDate)
            .ToListAsync();

        var items = files.ConvertAll(f => new DocumentItemDto
        {
            Id = f.Id,
            Name = f.Name,
            FileName = f.FileName,
            ContentType = f.ContentType,
            DocumentType = f.DocumentType,
            Length = f.Length,
            Url = f.Url,
            Module = f.Module,
            ModuleId = f.ModuleId,
            CreationTime = f.CreationTime,
            ExpiryDate = f.ExpiryDate
        });

        await FillOwnerNamesAsync(items);
        return items;
    }
    /// <summary>
    /// Reads any row, snapshots included. Inline bytes come first, then shared storage; an empty
    /// array counts as no content.
    /// </summary>
    public async Task<byte[]?> GetContentAsync(Guid id)
    {
        var f = await Repository.GetAll().AsNoTracking().FirstOrDefaultAsync(x => x.Id == id);
        if (f is null)
            return null;

        if (f.Content is { Length: > 0 })
            return f.Content;

        if (!string.IsNullOrWhiteSpace(f.StoragePath) && _sharedStorage is not null)
            return await _sharedStorage.ReadAsync(f.StoragePath);

        return null;
    }

    /// <summary>
    /// Counts current rows that report a size but have neither bytes nor a storage path and have
    /// not been marked lost.
    /// </summary>
    public Task<int> CountStrandedDocumentsAsync()
        => Current().CountAsync(f => f.Content == null && f.StoragePath == null && f.LostAt == null && f.Length > 0);

    /// <summary>
    /// Tries three sources in order: a resolved shared-storage path, a local path held in Url, then
    /// a temporary copy of the stored bytes. Returns false when the row can't be loaded or none of
    /// the three applies.
    /// </summary>
    public async Task<bool> OpenFileById(Guid id)
    {
        File file;
        try
        {
            file = await Repository.GetAsync(id);
        }
        catch (Exception)
        {
            return false;
        }

        // Shared document — prefer opening the live file by path.
        if (!string.IsNullOrWhiteSpace(file.StoragePath) && _sharedStorage is not null)
        {
            // A null result from resolving falls through to the next source instead of failing.
            var shared = await _sharedStorage.ResolveAsync(file.StoragePath);
            if (shared is not null)
            {
                UrlUtils.OpenUrl(shared);
                return true;
            }
        }

        // Documents whose Url holds a local file path.
        if (!string.IsNullOrWhiteSpace(file.Url) && System.IO.File.Exists(file.Url))
        {
            UrlUtils.OpenUrl(file.Url);
            return true;
        }

        if (file.Content == null || file.Content.Length == 0)
            return false;

        // Materialize the bytes to a temporary file and launch the OS viewer.
        var tempDir = System.IO.Path.Join(System.IO.Path.GetTempPath(), "CytaVexTemps");
        if (!System.IO.Directory.Exists(tempDir))
            System.IO.Directory.CreateDirectory(tempDir);

        // ContentType is used as the extension, with ".docx" when it is blank. A trailing copy of
        // the extension is removed so it is not doubled, and snapshots get a version tag:
        // "report.pdf" with ".pdf" at version 2 becomes "report (v2).pdf".
        var extension = string.IsNullOrWhiteSpace(file.ContentType) ? ".docx" : file.ContentType;
        var baseName = System.IO.Path.GetFileName(file.FileName ?? "document");
        if (baseName.EndsWith(extension, StringComparison.OrdinalIgnoreCase))
            baseName = baseName[..^extension.Length];
        if (file.ParentFileId.HasValue)
            baseName += $" (v{Math.Max(1, file.Version)})";
        baseName += extension;

        var tempFilePath = System.IO.Path.Join(tempDir, baseName);
        // Files with the same name in the temp folder are overwritten, so opening the same
        // document twice reuses one path.
        await System.IO.File.WriteAllBytesAsync(tempFilePath, file.Content);

        UrlUtils.OpenUrl(tempFilePath);
        return true;
    }

    /// <summary>
    /// Current rows attached to the given client.
    /// </summary>
    public async Task<List<File>> GetAllFileByClient(Guid clientId)
    {
        return await Current()
            .Where(f => f.Module == Module.Client && f.ModuleId == clientId)
            .ToListAsync();
    }
}
