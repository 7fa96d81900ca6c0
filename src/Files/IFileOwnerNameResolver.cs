using CytaVex.Enums;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace CytaVex.Files;

/// <summary>
/// Names the records that own documents; the application that owns those records implements it.
/// </summary>
public interface IFileOwnerNameResolver
{
    Task<IReadOnlyDictionary<(Module Module, Guid Id), string>> GetOwnerNamesAsync(
        IReadOnlyDictionary<Module, IReadOnlyCollection<Guid>> ownerIds);
}
