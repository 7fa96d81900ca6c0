namespace CytaVex.Enums
{
    /// <summary>
    /// The kind of record that owns a document.
    /// </summary>
    public enum Module
    {
        Project,
        Client,
        Supplier,
        Cashier,
        Settings,
        Employee,
        Invoice,
        Company,
        Lease,
        Unit,
        Reserve
    }
}
