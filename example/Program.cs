using CytaVex.Domain;
using CytaVex.EntityFrameworkCore;
using CytaVex.Enums;
using CytaVex.Files;
using CytaVex.Files.Dtos;
using Microsoft.EntityFrameworkCore;
using System;
using System.IO;
using File = CytaVex.Domain.File;

// Stores the files named on the command line in a SQLite document store, lists it and opens the
// newest document: dotnet run --project example -- <database file> <file>...
if (args.Length < 2)
{
    Console.Error.WriteLine("usage: <database file> <file>...");
    return 1;
}

var options = new DbContextOptionsBuilder<CytaVexDbContext>().UseSqlite($"Data Source={args[0]}").Options;
using var context = new CytaVexDbContext(options);
context.Database.EnsureCreated();
var caller = new Caller();
IFilesService files = new FilesService(new EfRepository<File, Guid>(context), context, caller, caller);

foreach (var path in args[1..])
{
    var name = Path.GetFileName(path);
    await files.ArchiveGeneratedAsync(name, Module.Settings, null, "Example", name,
                                      System.IO.File.ReadAllBytes(path), Path.GetExtension(path));
}

var page = await files.GetPagedDocumentsAsync(new PagedDocumentsRequestDto { MaxResultCount = 100 });
Console.WriteLine($"documents: {page.TotalCount}, store: {page.StoreCount} files, {page.StoreSize} bytes, " +
                  $"{page.MonthCount} this month");
Console.WriteLine($"modules: {string.Join(", ", page.ModuleKeys)}; types: {string.Join(", ", page.DocumentTypes)}");
foreach (var item in page.Items)
{
    Console.WriteLine($"{item.FileName} v{item.Version} ({item.Length} bytes)");
    foreach (var version in await files.GetVersionsAsync(item.Id))
        Console.WriteLine($"  v{version.Version} {(version.IsCurrent ? "current" : "archived")} " +
                          $"{version.Length} bytes, filed {version.FiledAt:yyyy-MM-dd HH:mm:ss}");
}

if (page.Items.Count > 0)
    Console.WriteLine($"opening {page.Items[0].FileName}: {await files.OpenFileById(page.Items[0].Id)}");
return 0;

/// <summary>The signed-in user and company, which the application hands in; nobody is signed in here.</summary>
class Caller : ICurrentUser, ICurrentCompany { }
