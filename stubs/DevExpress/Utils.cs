// Stand-in for the DevExpress WinForms controls, built on System.Windows.Forms.
// Shared small types: formats, appearance settings, summary kinds, and an image cache with no images.
using System;
using System.Drawing;
using System.Globalization;

namespace DevExpress.Utils
{
    public enum DefaultBoolean { True, False, Default }
    public enum FormatType { None, Numeric, DateTime, Custom }
    public enum VertAlignment { Default, Top, Center, Bottom }
    public enum WordWrap { Default, Wrap, NoWrap }

    /// <summary>A format string and its kind; Format applies it to a value.</summary>
    public class FormatInfo
    {
        public string FormatString { get; set; } = "";
        public FormatType FormatType { get; set; }

        public bool IsEmpty => string.IsNullOrEmpty(FormatString);

        public string Format(object value)
        {
            if (value == null || value is DBNull) return "";
            if (!IsEmpty && value is IFormattable f) return f.ToString(FormatString, CultureInfo.CurrentCulture);
            return Convert.ToString(value, CultureInfo.CurrentCulture);
        }
    }

    public class TextOptions
    {
        public VertAlignment VAlignment { get; set; }
        public WordWrap WordWrap { get; set; }
    }

    public class AppearanceOptions
    {
        public bool UseFont { get; set; }
        public bool UseTextOptions { get; set; }
    }

    /// <summary>A font and text options for a control's text.</summary>
    public class AppearanceObject
    {
        public Font Font { get; set; }
        public AppearanceOptions Options { get; } = new AppearanceOptions();
        public TextOptions TextOptions { get; } = new TextOptions();
    }
}

namespace DevExpress.Utils.Svg
{
    /// <summary>No vector images here: icons stay blank.</summary>
    public class SvgImage { }
}

namespace DevExpress.Images
{
    /// <summary>There is no image library in the stand-in, so every look-up gives nothing.</summary>
    public class ImageResourceCache
    {
        public static ImageResourceCache Default { get; } = new ImageResourceCache();
        public DevExpress.Utils.Svg.SvgImage GetSvgImage(string name) => null;
    }
}

namespace DevExpress.Data
{
    public enum SummaryItemType { Sum, Min, Max, Count, Average, Custom, None }
    public enum UnboundColumnType { Bound, Integer, Decimal, DateTime, String, Boolean, Object }
}
