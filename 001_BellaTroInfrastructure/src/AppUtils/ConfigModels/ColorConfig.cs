/*
 * Color settings, each filled by AppWideConfig from the appSettings key "Color.<property>". Each
 * value is a six-hex-digit RRGGBB string read by GetColor, so every loaded color is fully opaque.
 */
using System.Drawing;

namespace BellaTro.Infrastructure.AppUtils.ConfigModels
{
    /// <summary>
    /// Because Color is a value type, any absent or malformed entry makes the whole load throw
    /// instead of leaving a default color; there is no fallback for a single property.
    /// </summary>
    public class ColorConfig
    {
        /// <summary>
        /// For example, the key "Color.NumericRangeColorCode" set to "00FF7F" yields R 0, G 255, B
        /// 127; characters after the sixth are ignored, so "00FF7F99" gives the same color.
        /// </summary>
        public Color NumericRangeColorCode { get; set; }

        public Color MiscRangeColorCode { get; set; }

        public Color FormulaRangeColorCode { get; set; }

        public Color FormulaBorderColorCode { get; set; }

        public Color InsideWorksheetColorCode { get; set; }

        public Color OutsideWorksheetColorCode { get; set; }

        public Color ExternalWorkbookColorCode { get; set; }

        public Color ExternalWorkbookFontColorCode { get; set; }

        public Color ReferencedCellColorCode { get; set; }

        public Color DefaultTextColorCode { get; set; }

        public Color DefaultBackgroundColorCode { get; set; }

        public Color NumericRangeNegativeFontColorCode { get; set; }

        public Color NumericRangePositiveFontColorCode { get; set; }

        public Color MiscRangeFontColorCode { get; set; }

        public Color UniqueFormulaBorderColorCode { get; set; }

        public Color FormulaRangeTextResultFontColorCode { get; set; }

        public Color FormulaRangePositiveResultFontColorCode { get; set; }

        public Color FormulaRangeNegativeResultFontColorCode { get; set; }

        public Color OutsideWorksheetFontColorCode { get; set; }

        public Color InsideWorksheetFontColorCode { get; set; }

        public Color ReferencedInsideWorksheetColorCode { get; set; }

        public Color ReferencedInsideWorksheetFontColorCode { get; set; }

        public Color ReferencedOutsideWorksheetColorCode { get; set; }

        public Color ReferencedOutsideWorksheetFontColorCode { get; set; }

        public Color BidirectionalReferenceInsideWorksheetColorCode { get; set; }

        public Color BidirectionalReferenceInsideWorksheetFontColorCode { get; set; }

        public Color BidirectionalReferenceOutsideWorksheetColorCode { get; set; }

        public Color BidirectionalReferenceOutsideWorksheetFontColorCode { get; set; }

        public Color BidirectionalReferenceExternalWorkbookColorCode { get; set; }

        /// <summary>
        /// A new Color property here needs a matching appSettings key, because the loader fills
        /// every writable property.
        /// </summary>
        public Color BidirectionalReferenceExternalWorkbookFontColorCode { get; set; }
    }
}
