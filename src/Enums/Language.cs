namespace CytaVex.Enums
{
    // Named by the document template contracts; nothing in this library reads its members.
    public enum Language { }
}
