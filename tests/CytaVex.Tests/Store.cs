/*
 * Gives each test a fresh service over its own private in-memory SQLite database. It also provides
 * fakes for owner names and shared storage, which tests can fill or inspect.
 */
using CytaVex.Domain;
using CytaVex.EntityFrameworkCore;
using CytaVex.Enums;
using CytaVex.Files;
using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using File = CytaVex.Domain.File;

namespace CytaVex.Tests;

/// <summary>
/// FilesService joined to the EF repository and DbContext on an in-memory SQLite database.
/// </summary>
public sealed class Store : IDisposable, ICurrentUser, ICurrentCompany
{
    /// <summary>
    /// An in-memory SQLite database lives only while this connection stays open, so the fixture
    /// holds the connection for its own lifetime.
    /// </summary>
    private readonly SqliteConnection _connection = new("DataSource=:memory:");

    public Store(IFileOwnerNameResolver? owners = null, ISharedFileStorageService? shared = null)
    {
        // Opened before the context is built, so EnsureCreated and every later query share the
        // same database.
        _connection.Open();
        Context = new CytaVexDbContext(new DbContextOptionsBuilder<CytaVexDbContext>().UseSqlite(_connection).Options);
        Context.Database.EnsureCreated();
        // The fixture stands in as both current user and current company; the owner and
        // shared-storage collaborators are null unless a test passes them.
        Service = new FilesService(new EfRepository<File, Guid>(Context), Context, this, this, owners, shared);
    }

    public CytaVexDbContext Context { get; }
    public FilesService Service { get; }

    /// <summary>
    /// The one name fills both Name and FileName.
    /// </summary>
    public Task<File> Add(Module? module = null, Guid? moduleId = null, byte[]? content = null, string? name = null) =>
        Service.CreateAsync(new File { Module = module, ModuleId = moduleId, Content = content, FileName = name, Name = name });

    public void Dispose()
    {
        // The context is disposed first, then the connection, which drops the database.
        Context.Dispose();
        _connection.Dispose();
    }
}

/// <summary>The caller's owner names: each owner is named after its module, and every call is kept.</summary>
public sealed class Owners : IFileOwnerNameResolver
{
    /// <summary>
    /// A test reads this list to check how many resolver calls were made and which ids each one
    /// held.
    /// </summary>
    public List<IReadOnlyDictionary<Module, IReadOnlyCollection<Guid>>> Calls { get; } = new();

    public Task<IReadOnlyDictionary<(Module Module, Guid Id), string>> GetOwnerNamesAsync(
        IReadOnlyDictionary<Module, IReadOnlyCollection<Guid>> ownerIds)
    {
        Calls.Add(ownerIds);
        // A Unit id gets the name "Unit owner", which is the text the tests then look for.
        IReadOnlyDictionary<(Module, Guid), string> names = ownerIds
            .SelectMany(pair => pair.Value.Select(id => (pair.Key, id)))
            .ToDictionary(key => key, key => $"{key.Key} owner");
        return Task.FromResult(names);
    }
}

/// <summary>The caller's shared storage: paths mapped to a live path and bytes.</summary>
public sealed class Shared : ISharedFileStorageService
{
    public Dictionary<string, (string Path, byte[] Bytes)> Files { get; } = new();

    /// <summary>
    /// Unknown paths give null for both the live path and the bytes.
    /// </summary>
    public Task<string?> ResolveAsync(string storagePath)
        => Task.FromResult(Files.TryGetValue(storagePath, out var f) ? f.Path : null);

    public Task<byte[]?> ReadAsync(string storagePath)
        => Task.FromResult(Files.TryGetValue(storagePath, out var f) ? f.Bytes : null);
}
