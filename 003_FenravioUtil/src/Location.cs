/*
 * Zero-based cell position with a '$' flag per axis. It is built directly or parsed from an A1
 * string through AuxConverter.ConvertToInt, and printed back in A1 form.
 */
namespace Fenravio.Util
{
    // zero-based: column 0, row 0 means A1
    public class Location
    {
        private int row;
        public int Row
        {
            get
            {
                return row;
            }
            set
            {
                row = value;
            }
        }

        /// <summary>
        /// 1-based view of Row: setting Row1 to 2 stores Row 1. Column1 works the same way.
        /// </summary>
        public int Row1
        {
            get
            {
                return Row + 1;
            }
            set
            {
                Row = value - 1;
            }
        }

        private int column;
        public int Column
        {
            get
            {
                return column;
            }
            set
            {
                column = value;
            }
        }

        public int Column1
        {
            get
            {
                return Column + 1;
            }
            set
            {
                Column = value - 1;
            }
        }

        private bool rowFixed;
        public bool RowFixed
        {
            get
            {
                return rowFixed;
            }
            set
            {
                rowFixed = value;
            }
        }

        private bool columnFixed;
        public bool ColumnFixed
        {
            get
            {
                return columnFixed;
            }
            set
            {
                columnFixed = value;
            }
        }

        public Location(int column = 0, int row = 0, bool columnFixed = false, bool rowFixed = false)
        {
            this.Column = column;
            this.Row = row;
            this.ColumnFixed = columnFixed;
            this.RowFixed = rowFixed;
        }

        public Location(string s)
        {
            // Parsing throws ArgumentOutOfRangeException for an address with no letters or with
            // row 0.
            Location l = AuxConverter.ConvertToInt(s);
            this.Column = l.Column;
            this.Row = l.Row;
            this.ColumnFixed = l.ColumnFixed;
            this.RowFixed = l.RowFixed;
        }

        public override string ToString()
        {
            return AuxConverter.ConvertToStr(this.Column, this.Row); // without "$" dollars
        }

        // Returns address with $: $A$2
        public string Address()
        {
            // Column 0 and row 1 with both flags set give "$A$2"; ToString gives "A2".
            return (this.ColumnFixed ? "$" : "")  + AuxConverter.ConvertColumnToStr(this.Column) + (this.RowFixed ? "$" : "") + Row1;
        }
        
        public override bool Equals(object obj)
        {
            Location l = obj as Location;

            if (l == null)
            {
                return false;
            }

            // The fixed flags are ignored, so "$A$1" equals "A1". GetHashCode uses the flag-free
            // ToString, so equal locations also hash equally.
            return this.Row == l.Row && this.Column == l.Column;
        }

        public override int GetHashCode()
        {
            
            return ToString().GetHashCode();
        }

        public Location GetRelativeLocation(int columnOffset, int rowOffset)
        {
            // Fixed axes ignore their offset, and the result carries no flags: "$A2" moved by (1,
            // 1) becomes "A3".
            return new Location(this.Column + (ColumnFixed ? 0 : columnOffset), this.Row + (RowFixed ? 0 : rowOffset), false, false);
        }

    }
}
