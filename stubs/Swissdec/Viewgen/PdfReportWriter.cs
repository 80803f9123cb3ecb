// Stands in for the page output of the Swissdec Viewgen renderer: lines of text on A4 pages, written through PDFsharp.
using System;
using System.Collections.Generic;
using System.IO;
using PdfSharp.Drawing;
using PdfSharp.Fonts;
using PdfSharp.Pdf;

namespace Swissdec.Elm.Viewgen.Shared
{
    internal sealed class PdfReportWriter
    {
        private const double Margin = 50;
        private const double LineHeight = 14;
        private const double IndentWidth = 15;

        private readonly PdfDocument pdf = new PdfDocument();
        private readonly XFont titleFont;
        private readonly XFont textFont;
        private readonly string title;
        private readonly string[] header;
        private PdfPage page;
        private XGraphics graphics;
        private double y;

        static PdfReportWriter()
        {
            if (GlobalFontSettings.FontResolver == null)
            {
                GlobalFontSettings.FontResolver = new FileFontResolver();
            }
        }

        public PdfReportWriter(string title, params string[] header)
        {
            this.title = title;
            this.header = header;
            pdf.Info.Title = title;
            titleFont = new XFont(FileFontResolver.Family, 16, XFontStyleEx.Bold);
            textFont = new XFont(FileFontResolver.Family, 10, XFontStyleEx.Regular);
        }

        /// <summary>
        /// Starts a page with the title and the header lines.
        /// </summary>
        public void NewPage()
        {
            graphics?.Dispose();
            page = pdf.AddPage();
            page.Size = PdfSharp.PageSize.A4;
            graphics = XGraphics.FromPdfPage(page);
            y = Margin + 16;
            graphics.DrawString(title, titleFont, XBrushes.Black, Margin, y);
            y += LineHeight;
            foreach (string line in header)
            {
                if (!string.IsNullOrEmpty(line))
                {
                    Line(line);
                }
            }
            y += LineHeight;
        }

        /// <summary>
        /// Writes one line (wrapped at the right margin), indent in steps; a full page continues on a new one.
        /// </summary>
        public void Line(string text, int indent = 0, double left = Margin)
        {
            if (page == null)
            {
                NewPage();
            }
            double x = left + indent * IndentWidth;
            foreach (string part in Wrap(text, page.Width.Point - Margin - x))
            {
                if (y + LineHeight > page.Height.Point - Margin)
                {
                    NewPage();
                }
                y += LineHeight;
                graphics.DrawString(part, textFont, XBrushes.Black, x, y);
            }
        }

        public void Space()
        {
            y += LineHeight;
        }

        public void Save(string filename)
        {
            if (page == null)
            {
                NewPage();
            }
            graphics.Dispose();
            pdf.Save(filename);
        }

        private IEnumerable<string> Wrap(string text, double width)
        {
            string line = string.Empty;
            foreach (string word in text.Split(' '))
            {
                string longer = line.Length == 0 ? word : line + " " + word;
                if (line.Length > 0 && graphics.MeasureString(longer, textFont).Width > width)
                {
                    yield return line;
                    longer = word;
                }
                line = longer;
            }
            yield return line;
        }

        /// <summary>
        /// PDFsharp finds no system fonts outside Windows: it gets DejaVu Sans (Debian's fonts-dejavu-core)
        /// or, on Windows, Arial from their files.
        /// </summary>
        private sealed class FileFontResolver : IFontResolver
        {
            public const string Family = "DejaVu Sans";

            private static readonly string[][] Files =
            {
                new[] { "/usr/share/fonts/truetype/dejavu/DejaVuSans.ttf", "/usr/share/fonts/truetype/dejavu/DejaVuSans-Bold.ttf" },
                new[] { Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Fonts), "arial.ttf"),
                        Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Fonts), "arialbd.ttf") }
            };

            public FontResolverInfo ResolveTypeface(string familyName, bool isBold, bool isItalic)
            {
                // The family name and italic flag are ignored: every font gets face "0" (regular)
                // or "1" (bold), which GetFont parses as the index into each pair of Files. No
                // italic simulation is asked for, so italic text comes out upright.
                return new FontResolverInfo(isBold ? "1" : "0");
            }

            public byte[] GetFont(string faceName)
            {
                int face = int.Parse(faceName);
                foreach (string[] files in Files)
                {
                    if (File.Exists(files[face]))
                    {
                        return File.ReadAllBytes(files[face]);
                    }
                }
                throw new FileNotFoundException("No font file found (install fonts-dejavu-core)", Files[0][face]);
            }
        }
    }
}
