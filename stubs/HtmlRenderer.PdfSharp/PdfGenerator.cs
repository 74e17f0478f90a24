// Stand-in for TheArtOfDev.HtmlRenderer.PdfSharp's PdfGenerator, written from Agility's callers
// (MultiCompentitonSummer). An HTML renderer is not rebuilt here: GeneratePdf gives a PdfDocument
// (PDFsharp) with one blank page of the asked size and orientation, and the HTML is not drawn.
using PdfSharp;
using PdfSharp.Pdf;

namespace TheArtOfDev.HtmlRenderer.PdfSharp
{
    public class PdfGenerateConfig
    {
        public PageSize PageSize { get; set; }
        public PageOrientation PageOrientation { get; set; }
    }

    public static class PdfGenerator
    {
        public static PdfDocument GeneratePdf(string html, PdfGenerateConfig config)
        {
            var document = new PdfDocument();
            var page = document.AddPage();
            page.Size = config.PageSize;
            page.Orientation = config.PageOrientation;
            return document;
        }
    }
}
