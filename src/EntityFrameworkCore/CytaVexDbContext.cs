using CytaVex.Domain;
using Microsoft.EntityFrameworkCore;
using System;
using System.Threading;
using System.Threading.Tasks;
using File = CytaVex.Domain.File;

namespace CytaVex.EntityFrameworkCore;

/// <summary>
/// The document store; the caller chooses the database through the options.
/// </summary>
public class CytaVexDbContext : DbContext, IUnitOfWork
{
    public CytaVexDbContext(DbContextOptions<CytaVexDbContext> options) : base(options) { }

    public DbSet<File> Files => Set<File>();

    /// <summary>
    /// Stamps CreationTime on rows inserted without one and LastModificationTime on modified rows.
    /// </summary>
    public override Task<int> SaveChangesAsync(bool acceptAllChangesOnSuccess, CancellationToken cancellationToken = default)
    {
        var now = DateTime.Now;
        foreach (var entry in ChangeTracker.Entries<File>())
        {
            if (entry.State == EntityState.Added && entry.Entity.CreationTime == default)
                entry.Entity.CreationTime = now;
            else if (entry.State == EntityState.Modified)
                entry.Entity.LastModificationTime = now;
        }
        return base.SaveChangesAsync(acceptAllChangesOnSuccess, cancellationToken);
    }
}
