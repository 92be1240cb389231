// Stand-in for ComponentOne C1Preview (C1.C1Preview, not served here), which lays out and renders the PDF
// reports. A renderer is not rebuilt: this stand-in keeps the document tree the reports build, and Export
// writes the document's text (header, body, footer; table cells in row order, tab-separated) to the named file.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace C1.C1Preview
{
    public enum AlignHorzEnum { Left, Center, Right }
    public enum AlignVertEnum { Center, Bottom }
    public enum ImageAlignHorzEnum { Center }
    public enum FlowAlignEnum { Center }
    public enum StackingRulesEnum { BlockTopToBottom, BlockLeftToRight, Overlay }
    public enum TableSizingModeEnum { Auto, Fixed, Manual, Compress }
    public enum BreakEnum { Page }
    public enum DimensionEnum { Percentage }
    public enum LengthBase { Auto }
    public enum FontHandling { Ignore }
    public enum UnitTypeEnum { Mm }

    /// <summary>
    /// A length such as "2.5cm", "9.0mm", "2pt", "parent" or "auto"; Value is the number in its own unit.
    /// </summary>
    public class Unit
    {
        public static readonly Unit Auto = new Unit(LengthBase.Auto);

        private readonly string _text;

        // Millimetres per unit of a length in "mm" or "cm", the units the reports convert; else 0.
        private readonly double _millimetres;

        public Unit(LengthBase lengthBase)
        {
            _text = "auto";
        }

        public Unit(double value, DimensionEnum dimension)
        {
            Value = value;
            _text = value.ToString(CultureInfo.InvariantCulture) + "%";
        }

        public Unit(string text)
        {
            _text = text;
            var match = Regex.Match(text ?? string.Empty, @"^\s*(-?[0-9]+(?:[.,][0-9]+)?)\s*([a-z%]*)\s*$");
            if (match.Success)
            {
                Value = double.Parse(match.Groups[1].Value.Replace(',', '.'), CultureInfo.InvariantCulture);
                // Any other suffix, such as pt or in, leaves _millimetres at 0, so ConvertUnit
                // throws for it and always ignores destUnitType here, whereas C1's Unit converts
                // such absolute lengths into the requested unit type.
                _millimetres = match.Groups[2].Value switch { "mm" => 1, "cm" => 10, _ => 0 };
            }
        }

        private double Value { get; }

        /// <summary>
        /// The length in millimetres, the one unit the reports convert to; other lengths are not converted.
        /// </summary>
        public double ConvertUnit(UnitTypeEnum destUnitType) =>
            _millimetres > 0 ? Value * _millimetres : throw new InvalidOperationException($"{_text} is no absolute length.");

        public static implicit operator Unit(string text) => new Unit(text);

        public override string ToString() => _text;
    }

    public class LineDef
    {
        public static readonly LineDef Empty = new LineDef("0pt", Color.Transparent);

        public LineDef(Unit width, Color color)
        {
            Width = width;
            Color = color;
        }

        public Unit Width { get; }
        public Color Color { get; }
    }

    public class Offsets
    {
        public Unit Top { get; set; }
        public Unit Bottom { get; set; }
        public Unit Left { get; set; }
        public Unit Right { get; set; }
    }

    public class GridLinesDef
    {
        public LineDef Top { get; set; }
        public LineDef Bottom { get; set; }
        public LineDef Left { get; set; }
        public LineDef Right { get; set; }
        public LineDef All { set { Top = Bottom = Left = Right = value; } }
    }

    public class ImageAlignDef
    {
        public ImageAlignHorzEnum AlignHorz { get; set; }
    }

    public class Style
    {
        public Font Font { get; set; }
        public bool FontBold { get; set; }
        public bool FontUnderline { get; set; }
        public Color BackColor { get; set; }
        public Color TextColor { get; set; }
        public AlignHorzEnum TextAlignHorz { get; set; }
        public AlignVertEnum TextAlignVert { get; set; }
        public FlowAlignEnum FlowAlign { get; set; }
        public LineDef ShapeLine { get; set; }
        public Offsets Spacing { get; } = new Offsets();
        public Offsets Padding { get; } = new Offsets();
        public GridLinesDef GridLines { get; } = new GridLinesDef();
        public ImageAlignDef ImageAlign { get; } = new ImageAlignDef();
    }

    public class RenderObjectCollection : List<RenderObject>
    {
    }

    public abstract class RenderObject
    {
        public string Name { get; set; }
        public Style Style { get; set; } = new Style();
        public Unit Width { get; set; }
        public Unit Height { get; set; }
        public Unit X { get; set; }
        public int ZOrder { get; set; }
        public StackingRulesEnum Stacking { get; set; }
        public BreakEnum BreakBefore { get; set; }
        public RenderObjectCollection Children { get; } = new RenderObjectCollection();

        /// <summary>
        /// Writes this object's text and then its children's.
        /// </summary>
        internal virtual void WriteText(StringBuilder text)
        {
            foreach (var child in Children)
                child.WriteText(text);
        }
    }

    public class RenderArea : RenderObject
    {
    }

    public class RenderEmpty : RenderObject
    {
    }

    public class RenderText : RenderObject
    {
        public RenderText()
        {
        }

        public RenderText(string text)
        {
            Text = text;
        }

        public RenderText(string text, AlignHorzEnum textAlignHorz) : this(text)
        {
            Style.TextAlignHorz = textAlignHorz;
        }

        public string Text { get; set; }

        internal override void WriteText(StringBuilder text)
        {
            text.AppendLine(Text);
            base.WriteText(text);
        }
    }

    /// <summary>
    /// Text with RTF-like markup; the stand-in writes it as it is.
    /// </summary>
    public class RenderRichText : RenderText
    {
        public RenderRichText(string text) : base(text)
        {
        }
    }

    public class RenderImage : RenderObject
    {
        public Image Image { get; set; }

        internal override void WriteText(StringBuilder text)
        {
            text.AppendLine(Image != null ? $"[Bild {Image.Width} x {Image.Height}]" : "[Bild]");
            base.WriteText(text);
        }
    }

    public class LineCoordinates
    {
        public Unit Y1 { get; set; }
        public Unit Y2 { get; set; }
    }

    public class RenderLine : RenderObject
    {
        public LineCoordinates Line { get; } = new LineCoordinates();
    }

    public class TableCell
    {
        public string Text { get; set; }
        public Style Style { get; } = new Style();
        public Style CellStyle => Style;
        public RenderArea Area => (RenderArea)(RenderObject ??= new RenderArea());
        public int SpanRows { get; set; } = 1;
        public int SpanCols { get; set; } = 1;
        public RenderObject RenderObject { get; set; }
    }

    public class TableVector
    {
        public Unit Width { get; set; }
        public Unit Height { get; set; }
        public Style Style { get; } = new Style();
        public bool PageHeader { get; set; }
    }

    public class TableVectorCollection
    {
        private readonly Dictionary<int, TableVector> _vectors = new Dictionary<int, TableVector>();

        public TableVector this[int index] => _vectors.TryGetValue(index, out var v) ? v : _vectors[index] = new TableVector();
    }

    public class TableVectorGroupCollection
    {
        private readonly Dictionary<(int, int), TableVector> _groups = new Dictionary<(int, int), TableVector>();

        public TableVector this[int start, int count] => _groups.TryGetValue((start, count), out var g) ? g : _groups[(start, count)] = new TableVector();
    }

    public class TableCellCollection
    {
        private readonly Dictionary<(int, int), TableCell> _cells = new Dictionary<(int, int), TableCell>();

        public TableCell this[int row, int col] => _cells.TryGetValue((row, col), out var c) ? c : _cells[(row, col)] = new TableCell();

        internal int RowCount => _cells.Count == 0 ? 0 : _cells.Keys.Max(k => k.Item1) + 1;

        internal int ColCount => _cells.Count == 0 ? 0 : _cells.Keys.Max(k => k.Item2) + 1;

        internal bool TryGet(int row, int col, out TableCell cell) => _cells.TryGetValue((row, col), out cell);
    }

    public class RenderTable : RenderObject
    {
        public TableCellCollection Cells { get; } = new TableCellCollection();
        public TableVectorCollection Cols { get; } = new TableVectorCollection();
        public TableVectorCollection Rows { get; } = new TableVectorCollection();
        public TableVectorGroupCollection RowGroups { get; } = new TableVectorGroupCollection();
        public TableVectorGroupCollection ColGroups { get; } = new TableVectorGroupCollection();
        public TableSizingModeEnum ColumnSizingMode { get; set; }
        public TableSizingModeEnum RowSizingMode { get; set; }

        internal override void WriteText(StringBuilder text)
        {
            for (var r = 0; r < Cells.RowCount; r++)
            {
                var cells = new List<string>();
                for (var c = 0; c < Cells.ColCount; c++)
                {
                    if (!Cells.TryGet(r, c, out var cell))
                    {
                        cells.Add(string.Empty);
                        continue;
                    }
                    var inner = new StringBuilder();
                    cell.RenderObject?.WriteText(inner);
                    cells.Add((cell.Text ?? string.Empty) + inner.ToString().Trim());
                }
                text.AppendLine(string.Join("\t", cells).TrimEnd('\t'));
            }
            base.WriteText(text);
        }
    }

    public class PageSettings
    {
        public bool Landscape { get; set; }
        /// <summary>
        /// PaperKind is stored, but this stub's Width follows only Landscape, so every paper kind
        /// gets A4 widths; in C1 the page size follows the paper kind.
        /// </summary>
        public PaperKind PaperKind { get; set; } = PaperKind.A4;
        public Unit TopMargin { get; set; } = "2cm";
        public Unit BottomMargin { get; set; } = "2cm";
        public Unit LeftMargin { get; set; } = "2cm";
        public Unit RightMargin { get; set; } = "2cm";

        /// <summary>
        /// The paper width in millimetres (A4: 210, landscape 297).
        /// </summary>
        public Unit Width => Landscape ? "297mm" : "210mm";
    }

    public class PageLayout
    {
        public PageSettings PageSettings { get; } = new PageSettings();
        public RenderObject PageHeader { get; set; }
        public RenderObject PageFooter { get; set; }
        public RenderObject Watermark { get; set; }
    }

    public class C1PrintDocument
    {
        public RenderArea Body { get; } = new RenderArea();
        public PageLayout PageLayout { get; } = new PageLayout();
        public Style Style { get; } = new Style();
        public FontHandling FontHandling { get; set; }
        public System.Drawing.Imaging.EmfType EmfType { get; set; }
        /// <summary>
        /// The stand-in lays out no pages; Export writes the document tree as it stands.
        /// </summary>
        public void Generate()
        {
        }

        public void Export(string fileName, Export.ExportProvider provider) => Export(fileName, provider, null, false);

        /// <summary>
        /// Writes the document's text, saying in the first line that it stands in for the rendered file.
        /// </summary>
        public void Export(string fileName, Export.ExportProvider provider, object range, bool showOptions)
        {
            // range and showOptions are ignored here: the whole document is written and no dialog
            // appears, whereas C1 exports only the given range and shows its export options dialog
            // when showOptions is true.
            var text = new StringBuilder();
            text.AppendLine($"{provider.FormatName}-Ersatz: Textinhalt des Dokuments");
            PageLayout.PageHeader?.WriteText(text);
            Body.WriteText(text);
            PageLayout.PageFooter?.WriteText(text);
            File.WriteAllText(fileName, text.ToString(), Encoding.UTF8);
        }
    }
}

namespace C1.C1Preview.Export
{
    public class ExportProvider
    {
        internal ExportProvider(string formatName)
        {
            FormatName = formatName;
        }

        public string FormatName { get; }
    }

    public static class ExportProviders
    {
        public static readonly ExportProvider PdfExportProvider = new ExportProvider("PDF");
    }
}
