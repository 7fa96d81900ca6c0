using CytaVex.Domain;
using System.Threading.Tasks;

namespace CytaVex;

/// <summary>
/// Base of the application services that work on one entity through a repository and save
/// through the unit of work.
/// </summary>
public abstract class CrudAppServiceBase<TEntity, TDto, TKey> where TEntity : class
{
    protected CrudAppServiceBase(IRepository<TEntity, TKey> repository, IUnitOfWork unitOfWork,
                                 ICurrentUser currentUser, ICurrentCompany currentCompany)
    {
        Repository = repository;
        UnitOfWork = unitOfWork;
        CurrentUser = currentUser;
        CurrentCompany = currentCompany;
    }

    protected IRepository<TEntity, TKey> Repository { get; }
    protected IUnitOfWork UnitOfWork { get; }
    protected ICurrentUser CurrentUser { get; }
    protected ICurrentCompany CurrentCompany { get; }

    protected Task CommitAsync() => UnitOfWork.SaveChangesAsync();
}
