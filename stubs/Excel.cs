// Stand-in for Infragistics.Documents.Excel, which no registry here serves: only the members the
// form's Xlsx_Export calls, handing the work to ClosedXML so that a real .xlsx file is written.
// Row and column indexes are 0-based as in the form; column widths are in 1/256 of a character.
using System.Drawing;
using ClosedXML.Excel;

namespace Infragistics.Documents.Excel
{
    public enum WorkbookFormat { Excel2007 }
    // the names match ClosedXML's XLAlignmentHorizontalValues and XLBorderStyleValues
    public enum HorizontalCellAlignment { Right }
    public enum CellBorderLineStyle { Thick }

    public class Workbook
    {
        readonly XLWorkbook book = new XLWorkbook();

        /// <summary>
        /// The format argument is ignored in this stub, unlike Infragistics, where it sets the
        /// workbook's file format; here ClosedXML writes the file on Save.
        /// </summary>
        public Workbook(WorkbookFormat format)
        {
            Worksheets = new WorksheetCollection(book);
        }

        public WorksheetCollection Worksheets { get; }

        public void Save(string fileName)
        {
            book.SaveAs(fileName);
        }
    }

    public class WorksheetCollection
    {
        readonly XLWorkbook book;

        internal WorksheetCollection(XLWorkbook book)
        {
            this.book = book;
        }

        public Worksheet this[int index] => new Worksheet(book.Worksheet(index + 1));

        public Worksheet Add(string name) => new Worksheet(book.Worksheets.Add(name));
    }

    public class Worksheet
    {
        readonly IXLWorksheet sheet;

        internal Worksheet(IXLWorksheet sheet)
        {
            this.sheet = sheet;
        }

        public Indexed<WorksheetColumn> Columns => new Indexed<WorksheetColumn>(i => new WorksheetColumn(sheet.Column(i + 1)));
        public Indexed<WorksheetRow> Rows => new Indexed<WorksheetRow>(i => new WorksheetRow(sheet.Row(i + 1)));
    }

    public class Indexed<T>
    {
        readonly System.Func<int, T> get;

        internal Indexed(System.Func<int, T> get)
        {
            this.get = get;
        }

        public T this[int index] => get(index);
    }

    public class WorksheetColumn
    {
        readonly IXLColumn column;

        internal WorksheetColumn(IXLColumn column)
        {
            this.column = column;
        }

        /// <summary>
        /// Width has only a setter in this stub, unlike Infragistics, where it can also be read.
        /// </summary>
        public int Width
        {
            set { column.Width = value / 256.0; }
        }
    }

    public class WorksheetRow
    {
        readonly IXLRow row;

        internal WorksheetRow(IXLRow row)
        {
            this.row = row;
        }

        public Indexed<WorksheetCell> Cells => new Indexed<WorksheetCell>(i => new WorksheetCell(row.Cell(i + 1)));
    }

    public class WorksheetCell
    {
        readonly IXLCell cell;

        internal WorksheetCell(IXLCell cell)
        {
            this.cell = cell;
        }

        public object Value
        {
            set { cell.Value = XLCellValue.FromObject(value); }
        }

        public CellFormat CellFormat => new CellFormat(cell.Style);
    }

    public class CellFormat
    {
        readonly IXLStyle style;

        internal CellFormat(IXLStyle style)
        {
            this.style = style;
        }

        public HorizontalCellAlignment Alignment
        {
            set { style.Alignment.Horizontal = (XLAlignmentHorizontalValues)System.Enum.Parse(typeof(XLAlignmentHorizontalValues), value.ToString()); }
        }

        public CellBorderLineStyle BottomBorderStyle
        {
            set { style.Border.BottomBorder = (XLBorderStyleValues)System.Enum.Parse(typeof(XLBorderStyleValues), value.ToString()); }
        }

        public CellFont Font => new CellFont(style.Font);

        public CellFill Fill
        {
            set { style.Fill.BackgroundColor = XLColor.FromColor(value.Color); }
        }
    }

    public class CellFont
    {
        readonly IXLFont font;

        internal CellFont(IXLFont font)
        {
            this.font = font;
        }

        public WorkbookColorInfo ColorInfo
        {
            set { font.FontColor = XLColor.FromColor(value.Color); }
        }
    }

    public class WorkbookColorInfo
    {
        public WorkbookColorInfo(Color color)
        {
            Color = color;
        }

        public Color Color { get; }
    }

    public class CellFill
    {
        internal Color Color;

        public static CellFill CreateSolidFill(Color color) => new CellFill { Color = color };
    }
}
