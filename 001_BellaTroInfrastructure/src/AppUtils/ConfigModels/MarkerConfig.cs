/*
 * Holds nine single-character settings as a plain mutable object; each property reads and writes
 * its own backing field with no validation or shared state, so callers decide what every character
 * means.
 */
namespace BellaTro.Infrastructure.AppUtils.ConfigModels
{
    public class MarkerConfig
    {
        /// <summary>
        /// Every field starts as '\0' until set, so a property that configuration never fills reads
        /// back as the null character rather than failing.
        /// </summary>
        private char _extensionDelimiterMarker;
        private char _defaultSeparator;
        /// <summary>
        /// Nothing stops two properties from holding the same character; the class keeps no rule
        /// that the separators differ from one another or from the markers.
        /// </summary>
        private char _commaSeparator;
        private char _minusSeparator;
        private char _externalWorkbookReferenceMarker;
        private char _outsideReferenceMarker;
        private char _outsideReferenceSpecialMarker;
        /// <summary>
        /// The range and worksheet-range delimiters are stored separately, so changing one leaves
        /// the other as it was.
        /// </summary>
        private char _rangeDelimiterMarker;
        private char _worksheetRangeDelimiterMarker;

        public char ExtensionDelimiterMarker
        {
            get { return _extensionDelimiterMarker; }
            set { _extensionDelimiterMarker = value; }
        }

        public char DefaultSeparator
        {
            get { return _defaultSeparator; }
            set { _defaultSeparator = value; }
        }

        public char CommaSeparator
        {
            get { return _commaSeparator; }
            set { _commaSeparator = value; }
        }

        public char MinusSeparator
        {
            get { return _minusSeparator; }
            set { _minusSeparator = value; }
        }

        public char ExternalWorkbookReferenceMarker
        {
            get { return _externalWorkbookReferenceMarker; }
            set { _externalWorkbookReferenceMarker = value; }
        }

        public char OutsideReferenceMarker
        {
            get { return _outsideReferenceMarker; }
            set { _outsideReferenceMarker = value; }
        }

        public char OutsideReferenceSpecialMarker
        {
            get { return _outsideReferenceSpecialMarker; }
            set { _outsideReferenceSpecialMarker = value; }
        }

        public char RangeDelimiterMarker
        {
            get { return _rangeDelimiterMarker; }
            set { _rangeDelimiterMarker = value; }
        }

        public char WorksheetRangeDelimiterMarker
        {
            get { return _worksheetRangeDelimiterMarker; }
            set { _worksheetRangeDelimiterMarker = value; }
        }
    }
}
