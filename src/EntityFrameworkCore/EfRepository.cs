/*
 * Thin generic repository that passes queries and changes straight to one DbContext set, without
 * saving them.
 */
using CytaVex.Domain;
using Microsoft.EntityFrameworkCore;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace CytaVex.EntityFrameworkCore;

/// <summary>
/// Repository over one entity set of a DbContext; changes are saved by the unit of work.
/// </summary>
public class EfRepository<TEntity, TKey> : IRepository<TEntity, TKey> where TEntity : class
{
    private readonly DbContext _context;

    public EfRepository(DbContext context) => _context = context;

    private DbSet<TEntity> Set => _context.Set<TEntity>();

    /// <summary>
    /// Returns the set itself, so queries run in the database and do not see rows that were added
    /// but not yet saved.
    /// </summary>
    public IQueryable<TEntity> GetAll() => Set;

    public async Task<TEntity> GetAsync(TKey id)
        => await Set.FindAsync(id) ?? throw new KeyNotFoundException($"No {typeof(TEntity).Name} with id {id}.");

    public async Task<TEntity> InsertAsync(TEntity entity)
    {
        // This only starts tracking the entity; the row is written when the unit of work saves.
        await Set.AddAsync(entity);
        return entity;
    }

    public Task<TEntity> UpdateAsync(TEntity entity)
    {
        Set.Update(entity);
        return Task.FromResult(entity);
    }

    /// <summary>
    /// A missing id throws from GetAsync before anything is removed.
    /// </summary>
    public async Task DeleteAsync(TKey id) => Set.Remove(await GetAsync(id));
}
