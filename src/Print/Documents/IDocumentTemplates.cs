/*
 * Read-only access to template text: one shared layout, a body per document key, and label and tag
 * dictionaries per language.
 */
using CytaVex.Enums;
using System.Collections.Generic;

namespace CytaVex.Print.Documents
{
    public interface IDocumentTemplates
    {
        string Layout { get; }
        string Body(string documentKey);
        IReadOnlyDictionary<string, string> Labels(Language language);
        IReadOnlyDictionary<string, string> Tags(Language language);
        IReadOnlyDictionary<string, string> ByName { get; }
    }
}
