/*
 * Wraps one A4 portrait PDF page and its XGraphics so callers can draw with WPF types (Rect,
 * Point, Color, BitmapSource), which each method converts to PDFsharp equivalents. The constructor
 * adds the page to the document, tags it, and sets defaults: a blue 1.65 pen, a black 0.5 pen,
 * bold Arial 11, black text and white fill. The setters replace the current font, alignment,
 * colours or line pen, and every later draw call uses whatever was set last. So a setter must run
 * before the draws it should affect.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using PdfSharp;
using PdfSharp.Drawing;
using PdfSharp.Drawing.Layout;
using PdfSharp.Pdf;
using Size = System.Windows.Size;
using TextAlignment = System.Windows.TextAlignment;
using Color = System.Windows.Media.Color;
using Point = System.Windows.Point;
using FontStyle = System.Drawing.FontStyle;
using XFontStyle = PdfSharp.Drawing.XFontStyleEx;

namespace Solmera.Dalnoren.UI.Pages {
    /// <summary>
    /// XGraphics wrapper used to draw static items for report pdf.
    /// </summary>
    public class ReportPage {
        private readonly PdfPage                               page;
        private readonly XGraphics                             graphics;
        private readonly XTextFormatter                        textFormatter;
        /// <summary>
        /// Every font built here uses Unicode encoding, so text outside the basic Latin range can
        /// be embedded.
        /// </summary>
        private readonly XPdfFontOptions                       encodingOptions = new XPdfFontOptions(PdfFontEncoding.Unicode);
        private readonly IDictionary<TextAlignment, XParagraphAlignment> alignmentMap;
        /// <summary>
        /// FontStyle is a flags enum, but only these five single values are keys. A combined style
        /// such as Bold | Italic makes SetTextFont throw KeyNotFoundException.
        /// </summary>
        private readonly IDictionary<FontStyle, XFontStyle>              fontMap;
        private          XPen                                  linePen;
        private readonly XColor                                defaultLineColor = XColor.FromArgb(0, 75, 142);
        private readonly XColor blackLineColor = XColor.FromArgb(0, 0, 0);
        private          XPen   blackLinePen;
        private          XFont                                 textFont;
        private XBrush textBrush      = XBrushes.Black;
        private XBrush rectangleBrush = XBrushes.White;

        internal ReportPage(PdfDocument document) {
            this.page = document.AddPage();
            page.Size        = PageSize.A4;
            page.Orientation = PageOrientation.Portrait;
            // AddPage has already counted this page, so the first page is tagged "title" and, for
            // example, the third is tagged "3".
            page.Tag         = document.PageCount == 1 ? "title" : $"{document.PageCount}";
            this.graphics = XGraphics.FromPdfPage(this.page);
            this.textFormatter = new XTextFormatter(this.graphics);

            this.alignmentMap = new Dictionary<TextAlignment, XParagraphAlignment> {
                {TextAlignment.Left,    XParagraphAlignment.Left},
                {TextAlignment.Right,   XParagraphAlignment.Right},
                {TextAlignment.Center,  XParagraphAlignment.Center},
                {TextAlignment.Justify, XParagraphAlignment.Justify},
            };

            this.fontMap = new Dictionary<FontStyle, XFontStyle> {
                [FontStyle.Bold]      = XFontStyle.Bold,
                [FontStyle.Italic]    = XFontStyle.Italic,
                [FontStyle.Underline] = XFontStyle.Underline,
                [FontStyle.Strikeout] = XFontStyle.Strikeout,
                [FontStyle.Regular]   = XFontStyle.Regular
            };

            this.linePen                = new XPen(this.defaultLineColor, 1.65);
            this.blackLinePen           = new XPen(this.blackLineColor, .5);
            // Stays the font for DrawString and MeasureString until SetTextFont replaces it.
            this.textFont               = new XFont("Arial", 11, XFontStyle.Bold, this.encodingOptions);
        }

        public double Width => this.page.Width;
        public double Height => this.page.Height;
        /// <summary>
        /// The constructor always sets Tag to a string, so ToString returns that text.
        /// </summary>
        public string Tag => this.page.Tag.ToString();

        public void DrawString(string text, Rect position) {
            var rect = new XRect(position.X, position.Y, position.Width, position.Height);
            // The formatter wraps the text to the width of the rectangle, using the current font,
            // brush and alignment.
            this.textFormatter.DrawString(text, this.textFont, this.textBrush, rect, XStringFormats.TopLeft);
        }

        public void SetTextAlignment(TextAlignment textAlignment) {
            // The alignment stays on the formatter for all later DrawString calls. A TextAlignment
            // value not in the map throws.
            this.textFormatter.Alignment = this.alignmentMap[textAlignment];
        }

        public void SetTextFont(string fontName, double fontSize, FontStyle style = FontStyle.Regular) {
            this.textFont = new XFont(fontName, fontSize, this.fontMap[style], this.encodingOptions);
        }

        public void SetTextColor(Color textColor) {
            // Copies all four WPF colour channels, so a partly transparent colour stays
            // transparent in the PDF.
            this.textBrush = new XSolidBrush(XColor.FromArgb(textColor.A, textColor.R, textColor.G, textColor.B));
        }

        public Size MeasureString(string text) {
            // Measures the text as a single unwrapped line in the current font. Wide text can
            // report more width than a DrawString rectangle would allow.
            var xSize = this.graphics.MeasureString(text, this.textFont, XStringFormats.TopLeft);
            return new Size(xSize.Width, xSize.Height);
        }

        public void DrawRectangle(Rect coordinates) {
            // Uses only a brush, so the rectangle is filled with no outline.
            this.graphics.DrawRectangle(this.rectangleBrush, new XRect(coordinates.X, coordinates.Y, coordinates.Width, coordinates.Height));
        }

        public void SetRectangleColor(Color rectangleFillColor) {
            this.rectangleBrush = new XSolidBrush(XColor.FromArgb(rectangleFillColor.A, rectangleFillColor.R, rectangleFillColor.G, rectangleFillColor.B));
        }
        
        public void DrawLine(Point point1, Point point2) {
            this.graphics.DrawLine(this.linePen, point1.X, point1.Y, point2.X, point2.Y);
        }

        public void DrawBlackLine(Point point1, Point point2) {
            // The black pen is fixed at 0.5 width; SetLineStyle changes only the pen DrawLine
            // uses.
            this.graphics.DrawLine(this.blackLinePen, point1.X, point1.Y, point2.X, point2.Y);
        }

        public void SetLineStyle(Color lineColor, double lineWidth) {
            this.linePen = new XPen(XColor.FromArgb(lineColor.A, lineColor.R, lineColor.G, lineColor.B), lineWidth);
        }

        public void DrawImage(BitmapSource image, Rect position) {
            // The bitmap is encoded again on every call, even when the same image is drawn more
            // than once.
            var xImage = FromBitmapSource(image);
            this.graphics.DrawImage(xImage, new XRect(position.X, position.Y, position.Width, position.Height));
        }

        public void DrawImage(BitmapSource image, double xPosition, double yPosition) {
            var xImage = FromBitmapSource(image);
            // No size is given, so PDFsharp sizes the image from its own pixel dimensions and
            // resolution.
            this.graphics.DrawImage(xImage, xPosition, yPosition);
        }

        /// <summary>
        /// Makes a PDF image of a WPF bitmap (PDFsharp 6 reads images from PNG or JPEG streams).
        /// </summary>
        private static XImage FromBitmapSource(BitmapSource image) {
            // PNG keeps the bitmap lossless and keeps its alpha channel.
            var encoder = new PngBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(image));
            var stream = new System.IO.MemoryStream();
            encoder.Save(stream);
            // Saving leaves the stream at its end, so it is rewound before XImage reads it.
            stream.Position = 0;
            return XImage.FromStream(stream);
        }
    }
}
