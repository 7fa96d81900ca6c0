/*
 * Entity row for one stored document or for one archived version of it, kept by the EF context and
 * repository. Its bytes may be held in Content and may also be reached through StoragePath. The
 * tests treat Length, Content, StoragePath, LostAt and ParentFileId together when they decide
 * which rows are stranded.
 */
using CytaVex.Enums;
using System;

namespace CytaVex.Domain;

/// <summary>
/// A stored document. Archived versions point at their current row through ParentFileId.
/// </summary>
public class File
{
    public Guid Id { get; set; }
    public Guid? ParentFileId { get; set; }
    public int Version { get; set; }
    public string? Name { get; set; }
    public string? FileName { get; set; }
    public string? FileKey { get; set; }
    public string? ContentType { get; set; }
    public string? Url { get; set; }
    public string? StoragePath { get; set; }
    public string? DocumentType { get; set; }
    public long Length { get; set; }
    public byte[]? Content { get; set; }
    public Module? Module { get; set; }
    public Guid? ModuleId { get; set; }
    public DateTime? ExpiryDate { get; set; }
    public DateTime? LostAt { get; set; }
    public DateTime? LastModificationTime { get; set; }
    public DateTime CreationTime { get; set; }
}
