namespace CytaVex.Print.Documents
{
    // Types named by IDocumentTemplateService; nothing in this library reads their members.
    public class DocumentTemplateRow { }
    public class DocumentTemplateEditor { }
    public class TemplateProblem { }
    public class DocumentBlock { }
}
