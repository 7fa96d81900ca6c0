/*
 * Transfer shapes for the document browser, the version history and paging requests; FileDto has
 * no members.
 */
using CytaVex.Enums;
using System;
using System.Collections.Generic;

namespace CytaVex.Files.Dtos;

public class FileDto { }

public class FileVersionDto
{
    public Guid Id { get; set; }
    public int Version { get; set; }
    public string? FileName { get; set; }
    public string? ContentType { get; set; }
    public long Length { get; set; }
    public bool IsCurrent { get; set; }
    public DateTime FiledAt { get; set; }
}

public class DocumentItemDto
{
    public Guid Id { get; set; }
    public string? Name { get; set; }
    public string? FileName { get; set; }
    public string? ContentType { get; set; }
    public string? DocumentType { get; set; }
    public long Length { get; set; }
    public int Version { get; set; }
    public string? Url { get; set; }
    public Module? Module { get; set; }
    public Guid? ModuleId { get; set; }
    public DateTime CreationTime { get; set; }
    public DateTime? ExpiryDate { get; set; }
    /// <summary>
    /// The tests expect true for a row that has a length but no StoragePath, and false once a
    /// StoragePath is set.
    /// </summary>
    public bool IsLocalOnly { get; set; }
    public string? OwnerName { get; set; }
}

public class PagedDocumentsRequestDto
{
    public string? Search { get; set; }
    /// <summary>
    /// Tests use plural keys such as "Projects" and "Leases", and "General" for rows with no
    /// module; an unknown key matches nothing.
    /// </summary>
    public string? ModuleKey { get; set; }
    public string? DocumentType { get; set; }
    public string? Sort { get; set; }
    public int SkipCount { get; set; }
    public int MaxResultCount { get; set; }
}

public class PagedDocumentsDto
{
    public List<DocumentItemDto> Items { get; set; } = new();
    public int TotalCount { get; set; }
    /// <summary>
    /// StoreCount, StoreSize and MonthCount cover every current row regardless of the filters,
    /// while TotalCount counts only the matching rows, before paging.
    /// </summary>
    public int StoreCount { get; set; }
    public long StoreSize { get; set; }
    public int MonthCount { get; set; }
    public List<string> ModuleKeys { get; set; } = new();
    public List<string> DocumentTypes { get; set; } = new();
}
