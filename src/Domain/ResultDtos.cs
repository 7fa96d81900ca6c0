namespace CytaVex.Domain
{
    // Result shapes named by the user and role contracts; nothing in this library reads their members.
    public class PagedResultDto<T> { }
    public class ListResultDto<T> { }
}
