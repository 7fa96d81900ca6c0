using CytaVex.Enums;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace CytaVex.Print.Documents
{
    /// <summary>
    /// Contract for reading, editing and previewing the templates of printed contract documents,
    /// addressed by document key.
    /// </summary>
    public interface IDocumentTemplateService
    {
        Task<IReadOnlyList<DocumentTemplateRow>> GetAllAsync(Language language);
        Task<DocumentTemplateEditor> GetAsync(string documentKey, Language language);
        /// <summary>
        /// Restores the template for the key; the interface carries no further detail on what it
        /// resets to.
        /// </summary>
        Task ResetAsync(string documentKey);
        /// <summary>
        /// Saving returns the problems found in the blocks, so an empty list is the only sign of a
        /// clean save.
        /// </summary>
        Task<IReadOnlyList<TemplateProblem>> SaveBlocksAsync(string documentKey, IReadOnlyList<DocumentBlock> blocks);
        /// <summary>
        /// The page is passed as a string, not as the PageMargin, PaperSize or PaperOrientation
        /// enums.
        /// </summary>
        Task SetPageAsync(string documentKey, string page);

        /// <summary>
        /// Renders the template the way the contract is drafted — the
        /// editor's body against its own page — so the designer can see
        /// what their markup *means* before it ever touches a contract.
        /// </summary>
        Task<string> PreviewAsync(string documentKey, string body, Language language);

        /// <summary>
        /// PreviewAsync as an image, for a preview pane that shows images.
        /// </summary>
        Task<string> PreviewImageAsync(string documentKey, string body, Language language);
    }
}
