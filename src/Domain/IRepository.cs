using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace CytaVex.Domain;

public interface IRepository<TEntity, TKey> where TEntity : class
{
    IQueryable<TEntity> GetAll();
    /// <summary>Throws when no entity has the id.</summary>
    Task<TEntity> GetAsync(TKey id);
    Task<TEntity> InsertAsync(TEntity entity);
    Task<TEntity> UpdateAsync(TEntity entity);
    /// <summary>Throws when no entity has the id.</summary>
    Task DeleteAsync(TKey id);
}

public interface IUnitOfWork
{
    Task<int> SaveChangesAsync(CancellationToken cancellationToken = default);
}

/// <summary>The logged-in user, handed in by the application that uses this library.</summary>
public interface ICurrentUser { }

/// <summary>The user's company, handed in by the application that uses this library.</summary>
public interface ICurrentCompany { }
