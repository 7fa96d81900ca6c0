/*
 * Tests the service's write paths and readers against an in-memory store: upload and delete,
 * versioning on new content, filing generated documents by key, owner lists, reading bytes,
 * counting stranded rows and opening files. Archived versions come from setting Content on a
 * tracked row and calling UpdateAsync.
 */
using CytaVex.Enums;
using Microsoft.EntityFrameworkCore;
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Xunit;
using File = CytaVex.Domain.File;

namespace CytaVex.Tests;

public class FileJobsTests
{
    [Fact]
    public async Task UploadedFileIsReadAndDeleted()
    {
        using var store = new Store();
        var files = store.Service;
        var stored = await files.UploadFile("a.txt", new byte[] { 1, 2 });

        Assert.Equal(new byte[] { 1, 2 }, (await files.GetFile(stored.Id))!.Content);
        Assert.Equal("a.txt", await files.GetFileNameById(stored.Id));
        // Deleting returns true once. After that, a second delete, GetFile and GetFileNameById all
        // report the id as missing, with false or null.
        Assert.True(await files.DeleteFile(stored.Id));
        Assert.Null(await files.GetFile(stored.Id));
        Assert.Null(await files.GetFileNameById(stored.Id));
        Assert.False(await files.DeleteFile(stored.Id));
    }

    [Fact]
    public async Task NewContentArchivesTheOldAsAVersion()
    {
        using var store = new Store();
        // Version 0 is given, but the created row ends up as version 1, which is why the first
        // update below yields 2.
        var file = await store.Service.CreateAsync(new File
        {
            FileKey = "k", FileName = "a.pdf", Url = "u", Length = 1, Content = new byte[] { 1 }, Version = 0
        });

        file.Content = new byte[] { 2, 3 };
        await store.Service.UpdateAsync(file);
        // The new content sets Length to 2 and clears Url to an empty string.
        Assert.Equal((2, 2L, ""), (file.Version, file.Length, file.Url));
        // AsNoTracking reads the archive row from the database rather than from a tracked
        // instance.
        var archive = await store.Context.Files.AsNoTracking().SingleAsync(f => f.ParentFileId == file.Id);
        // The archive keeps the old version number, length and bytes, and its key is tagged as
        // "k:v1".
        Assert.Equal((1, "k:v1", 1L), (archive.Version, archive.FileKey, archive.Length));
        Assert.Equal(new byte[] { 1 }, archive.Content);

        file.Content = new byte[] { 4 };
        await store.Service.UpdateAsync(file);
        var versions = await store.Service.GetVersionsAsync(file.Id);
        // Versions come newest first, with the current row leading and carrying the document's own
        // Id.
        Assert.Equal(new[] { 3, 2, 1 }, versions.Select(v => v.Version));
        Assert.Equal(new[] { true, false, false }, versions.Select(v => v.IsCurrent));
        Assert.Equal(file.Id, versions[0].Id);
    }

    [Fact]
    public async Task UnchangedOrEmptyContentAddsNoVersion()
    {
        using var store = new Store();
        var file = await store.Add(content: new byte[] { 1 });

        // Setting equal bytes and then an empty array both leave the version at 1, with no
        // archive.
        file.Content = new byte[] { 1 };
        await store.Service.UpdateAsync(file);
        file.Content = Array.Empty<byte>();
        await store.Service.UpdateAsync(file);

        Assert.Equal(1, file.Version);
        Assert.Single(await store.Service.GetVersionsAsync(file.Id));
    }

    [Fact]
    public async Task GeneratedDocumentIsFiledUnderItsKey()
    {
        using var store = new Store();
        var files = store.Service;
        var first = await files.ArchiveGeneratedAsync("k", Module.Settings, null, "Offer", "a.pdf", new byte[] { 1 }, ".pdf");
        Assert.Equal(1, first.Version);

        // The same bytes under the same key return the existing row, which keeps its old name
        // "a.pdf" instead of taking "x.pdf".
        var same = await files.ArchiveGeneratedAsync("k", Module.Settings, null, "Offer", "x.pdf", new byte[] { 1 }, ".pdf");
        Assert.Equal((first.Id, "a.pdf"), (same.Id, same.FileName));
        Assert.Single(await files.GetVersionsAsync(first.Id));

        // Changed bytes update the same row in place, raise its version to 2 and give it the new
        // name.
        var changed = await files.ArchiveGeneratedAsync("k", Module.Settings, null, "Offer", "b.pdf", new byte[] { 2 }, ".pdf");
        Assert.Equal((first.Id, 2, "b.pdf"), (changed.Id, changed.Version, changed.FileName));
        Assert.Equal(new[] { 2, 1 }, (await files.GetVersionsAsync(first.Id)).Select(v => v.Version));

        // The archived "k:v1" row is never found by key, so asking for that key files a new document.
        var other = await files.ArchiveGeneratedAsync("k:v1", Module.Settings, null, "Offer", "c.pdf", new byte[] { 1 }, ".pdf");
        Assert.Null(other.ParentFileId);
    }

    [Fact]
    public async Task OwnerListsHoldOnlyThatOwnersCurrentFiles()
    {
        using var store = new Store();
        var files = store.Service;
        var owner = Guid.NewGuid();
        var project = await store.Add(Module.Project, owner, new byte[] { 1 });
        var client = await store.Add(Module.Client, owner);
        var supplier = await store.Add(Module.Supplier, owner);
        var settings = await store.Add(Module.Settings);
        var lease = await store.Add(Module.Lease, owner);
        // One more file per module under a fresh owner, so each list must filter by owner id.
        foreach (var module in new[] { Module.Project, Module.Client, Module.Supplier, Module.Lease })
            await store.Add(module, Guid.NewGuid());
        // The project row gets an archived version, yet the project list below still holds only
        // one entry.
        project.Content = new byte[] { 2 };
        await files.UpdateAsync(project);

        Assert.Equal(project.Id, Assert.Single(await files.GetAllFileByProject(owner)).Id);
        Assert.Equal(client.Id, Assert.Single(await files.GetAllFileByClient(owner)).Id);
        Assert.Equal(supplier.Id, Assert.Single(await files.GetAllFileBySupplier(owner)).Id);
        Assert.Equal(settings.Id, Assert.Single(await files.GetAllSettingsFile()).Id);
        Assert.Equal(lease.Id, Assert.Single(await files.GetAllFileByModuleAndId(Module.Lease, owner)).Id);
    }

    [Fact]
    public async Task ContentComesFromStoredBytesThenSharedStorage()
    {
        var shared = new Shared();
        shared.Files["s"] = ("/live", new byte[] { 9 });
        using var store = new Store(shared: shared);
        var stored = await store.Service.CreateAsync(new File { Content = new byte[] { 1 }, StoragePath = "s" });
        var empty = await store.Service.CreateAsync(new File { Content = Array.Empty<byte>(), StoragePath = "s" });

        // Stored bytes win over shared storage; the empty byte array on the next row counts as no
        // bytes and falls back to the shared read.
        Assert.Equal(new byte[] { 1 }, await store.Service.GetContentAsync(stored.Id));
        Assert.Equal(new byte[] { 9 }, await store.Service.GetContentAsync(empty.Id));
        Assert.Null(await store.Service.GetContentAsync(Guid.NewGuid()));
    }

    [Fact]
    public async Task StrandedDocumentsHaveNoBytesPathOrLoss()
    {
        using var store = new Store();
        // Only this row counts: it claims 5 bytes with no Content, no StoragePath, no LostAt and
        // no parent, while each of the other rows breaks one of these conditions.
        var stranded = await store.Service.CreateAsync(new File { Length = 5 });
        await store.Service.CreateAsync(new File { Length = 5, Content = new byte[] { 1 } });
        await store.Service.CreateAsync(new File { Length = 5, StoragePath = "s" });
        await store.Service.CreateAsync(new File { Length = 5, LostAt = DateTime.Now });
        await store.Service.CreateAsync(new File { Length = 0 });
        await store.Service.CreateAsync(new File { Length = 5, ParentFileId = stranded.Id });

        Assert.Equal(1, await store.Service.CountStrandedDocumentsAsync());
    }

    [Fact]
    public async Task ArchivedVersionOpensAsATaggedTempFile()
    {
        using var store = new Store();
        var archive = await store.Service.CreateAsync(new File
        {
            ParentFileId = Guid.NewGuid(), Version = 3, FileName = "a.pdf", ContentType = ".pdf", Content = new byte[] { 7 }
        });
        // Archived copies are written under CytaVexTemps in the temp folder, with " (v3)" before
        // the extension. Any old copy is removed first so that it cannot satisfy the check.
        var path = Path.Join(Path.GetTempPath(), "CytaVexTemps", "a (v3).pdf");
        if (System.IO.File.Exists(path)) System.IO.File.Delete(path);

        Assert.True(await store.Service.OpenFileById(archive.Id));
        Assert.Equal(new byte[] { 7 }, await System.IO.File.ReadAllBytesAsync(path));
    }

    [Fact]
    public async Task SharedDocumentOpensItsLivePathAndMissingOnesFail()
    {
        // A real temp file, so the resolved live path exists.
        var live = Path.GetTempFileName();
        var shared = new Shared();
        shared.Files["s"] = (live, new byte[] { 9 });
        using var store = new Store(shared: shared);
        var name = $"{Guid.NewGuid()}.pdf";
        var document = await store.Service.CreateAsync(new File
        {
            StoragePath = "s", FileName = name, ContentType = ".pdf", Content = new byte[] { 1 }
        });
        var empty = await store.Service.CreateAsync(new File { FileName = "e.pdf" });

        Assert.True(await store.Service.OpenFileById(document.Id));
        // A shared document opens from its live path, so no temp copy appears under its unique
        // name.
        Assert.False(System.IO.File.Exists(Path.Join(Path.GetTempPath(), "CytaVexTemps", name)));
        // A row with no bytes and no StoragePath, and an unknown id, both fail to open.
        Assert.False(await store.Service.OpenFileById(empty.Id));
        Assert.False(await store.Service.OpenFileById(Guid.NewGuid()));
    }
}
