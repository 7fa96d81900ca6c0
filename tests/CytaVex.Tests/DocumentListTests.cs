/*
 * Checks the document browser, the full list and the expiry list against an in-memory store. Each
 * test seeds rows through CreateAsync, and some replace content with UpdateAsync so that an
 * archived version exists. The tests then assert that only current rows are listed, and in what
 * order.
 */
using CytaVex.Enums;
using CytaVex.Files.Dtos;
using System;
using System.Linq;
using System.Threading.Tasks;
using Xunit;
using File = CytaVex.Domain.File;

namespace CytaVex.Tests;

public class DocumentListTests
{
    private static Task<PagedDocumentsDto> Page(Store store, Action<PagedDocumentsRequestDto> set)
    {
        // Ten rows per page, unless the test's setter changes it.
        var input = new PagedDocumentsRequestDto { MaxResultCount = 10 };
        set(input);
        return store.Service.GetPagedDocumentsAsync(input);
    }

    private static string?[] Names(PagedDocumentsDto page) => page.Items.Select(i => i.FileName).ToArray();

    [Fact]
    public async Task BrowserFiltersBySearchModuleAndDocumentType()
    {
        using var store = new Store();
        await store.Service.CreateAsync(new File { FileName = "plan.pdf", Name = "x", Module = Module.Project, DocumentType = "Offer" });
        await store.Service.CreateAsync(new File { FileName = "y", Name = "big plan", DocumentType = "" });
        await store.Service.CreateAsync(new File { FileName = "z", Name = "z", Module = Module.Client, DocumentType = "None" });
        await store.Service.CreateAsync(new File { FileName = "w", Name = "w", Module = Module.Client });

        // The padded search matches "plan.pdf" by its FileName and "y" by its Name "big plan", so
        // matching trims the text and looks at both fields.
        Assert.Equal(new[] { "plan.pdf", "y" }, Names(await Page(store, i => { i.Search = " plan "; i.Sort = "NameAscending"; })));
        Assert.Equal(new[] { "y" }, Names(await Page(store, i => i.ModuleKey = "General")));
        Assert.Equal(new[] { "plan.pdf" }, Names(await Page(store, i => i.ModuleKey = "Projects")));
        // An unknown module key yields no rows rather than being ignored.
        Assert.Empty((await Page(store, i => i.ModuleKey = "Nowhere")).Items);
        // Null, empty and literal "None" document types all fall under "None", which picks w, y
        // and z.
        Assert.Equal(new[] { "w", "y", "z" }, Names(await Page(store, i => { i.DocumentType = "None"; i.Sort = "NameAscending"; })));
        Assert.Equal(new[] { "plan.pdf" }, Names(await Page(store, i => i.DocumentType = "Offer")));
    }

    [Fact]
    public async Task BrowserSortsPagesAndCountsTheWholeStore()
    {
        using var store = new Store();
        var owner = Guid.NewGuid();
        await store.Service.CreateAsync(new File { FileName = "old", Length = 9, CreationTime = DateTime.Today.AddYears(-1), Module = Module.Lease, ModuleId = owner });
        await store.Service.CreateAsync(new File { FileName = "mid", Length = 7, CreationTime = DateTime.Now.AddSeconds(-1), DocumentType = "Offer" });
        var latest = await store.Service.CreateAsync(new File { FileName = "new", Length = 1, Content = new byte[] { 1 }, Module = Module.Lease });
        latest.Content = new byte[] { 2 };
        await store.Service.UpdateAsync(latest);

        // The default order is newest first, and three rows come back even though the update on
        // "new" left an archived version.
        Assert.Equal(new[] { "new", "mid", "old" }, Names(await Page(store, _ => { })));
        Assert.Equal(new[] { "old", "mid", "new" }, Names(await Page(store, i => i.Sort = "DateAscending")));
        Assert.Equal(new[] { "old", "new", "mid" }, Names(await Page(store, i => i.Sort = "NameDescending")));
        // The search "d" keeps "old" (length 9) and "mid" (length 7); sorting by size descending,
        // then skipping one and taking one, leaves "mid".
        var page = await Page(store, i => { i.Sort = "SizeDescending"; i.Search = "d"; i.SkipCount = 1; i.MaxResultCount = 1; });
        Assert.Equal(new[] { "mid" }, Names(page));
        // TotalCount 2 counts the filtered rows before paging. StoreCount 3 ignores both the
        // filter and the archive. StoreSize is 9 + 7 + 1 = 17, and MonthCount 2 counts "mid" and
        // "new".
        Assert.Equal((2, 3, 17L, 2), (page.TotalCount, page.StoreCount, page.StoreSize, page.MonthCount));
        // "General" stands for the row with no module. Keys come back distinct and sorted, and so
        // do document types, with a null type shown as "None".
        Assert.Equal(new[] { "General", "Leases" }, page.ModuleKeys);
        Assert.Equal(new[] { "None", "Offer" }, page.DocumentTypes);
    }

    [Fact]
    public async Task BrowserNamesOwnersInOneCallAndMarksLocalOnlyFiles()
    {
        var owners = new Owners();
        using var store = new Store(owners);
        var owner = Guid.NewGuid();
        await store.Add(Module.Project, owner, name: "a");
        await store.Add(Module.Project, owner, name: "b");
        await store.Service.CreateAsync(new File { FileName = "local", Length = 3 });
        await store.Service.CreateAsync(new File { FileName = "shared", Length = 3, StoragePath = "s" });

        var items = (await Page(store, i => i.Sort = "NameAscending")).Items;

        // The resolver is called once, and the shared project owner is listed once; the rows
        // without a module send no ids.
        Assert.Equal(owner, Assert.Single(Assert.Single(owners.Calls)[Module.Project]));
        Assert.Equal(new[] { "Project owner", "Project owner", null, null }, items.Select(i => i.OwnerName));
        // Only "local" is expected to be local-only: "shared" has a StoragePath, and the owned
        // rows were added without bytes.
        Assert.Equal(new[] { false, false, true, false }, items.Select(i => i.IsLocalOnly));
    }

    [Fact]
    public async Task AllDocumentsAreCurrentRowsNewestFirstWithOwners()
    {
        using var store = new Store(new Owners());
        // Created a day back so it sorts after "newer"; the update below adds an archived version,
        // which must not appear in the list.
        var older = await store.Service.CreateAsync(new File { FileName = "older", CreationTime = DateTime.Now.AddDays(-1), Module = Module.Unit, ModuleId = Guid.NewGuid() });
        await store.Add(name: "newer", content: new byte[] { 1 });
        older.Content = new byte[] { 2 };
        await store.Service.UpdateAsync(older);

        var all = await store.Service.GetAllDocumentsAsync();

        Assert.Equal(new[] { "newer", "older" }, all.Select(d => d.FileName));
        Assert.Equal("Unit owner", all[1].OwnerName);
    }

    [Fact]
    public async Task ExpiringRunsThroughTheLastDaySoonestFirst()
    {
        using var store = new Store();
        // The thirtieth day counts through its last hours and the thirty-first does not. Past
        // expiry dates are included, and rows without one are skipped.
        var lastDay = DateTime.Today.AddDays(30).AddHours(23);
        await store.Service.CreateAsync(new File { FileName = "last", ExpiryDate = lastDay });
        await store.Service.CreateAsync(new File { FileName = "later", ExpiryDate = DateTime.Today.AddDays(31) });
        await store.Service.CreateAsync(new File { FileName = "past", ExpiryDate = DateTime.Today.AddDays(-3) });
        await store.Service.CreateAsync(new File { FileName = "never" });

        var expiring = await store.Service.GetExpiringAsync();

        Assert.Equal(new[] { "past", "last" }, expiring.Select(d => d.FileName));
    }
}
