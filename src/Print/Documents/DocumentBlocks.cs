/*
 * Enumerations for document content and page setup: inline run kinds, margin presets, paper
 * orientation, paper size and typeface.
 */
namespace CytaVex.Print.Documents
{
    public enum InlineKind
    {
        Text,
        Bold,
        Italic,
        Token
    }

    public enum PageMargin
    {
        Compact,
        Standard,
        Letter
    }

    public enum PaperOrientation
    {
        Portrait,
        Landscape
    }

    public enum PaperSize
    {
        A4,
        A5
    }

    public enum Typeface
    {
        Sans,
        Serif
    }
}
