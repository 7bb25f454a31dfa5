/*
 * Theory tests pinning AuxConverter's conversions: A1 addresses to zero-based column and row
 * indexes with "$" flags, column letters to numbers and back, inclusive range checks, splitting a
 * sheet from a cell, and rewriting A1 formulas in R1C1 form relative to a given cell.
 */
using System;
using Fenravio.Util;
using Xunit;

namespace BellaTroTests
{
    /// <summary>A1 and R1C1 conversions and ranges of Fenravio.Util.AuxConverter.</summary>
    public class AuxConverterTests
    {
        [Theory]
        [InlineData("A1", 0, 0, false, false)]
        [InlineData("$AB$12", 27, 11, true, true)]
        [InlineData("B$3", 1, 2, false, true)]
        [InlineData("$C4", 2, 3, true, false)]
        public void ConvertToIntReadsColumnRowAndFixedMarkers(string address, int column, int row, bool columnFixed, bool rowFixed)
        {
            var location = AuxConverter.ConvertToInt(address);

            Assert.Equal(new[] { column, row }, new[] { location.Column, location.Row });
            Assert.Equal(new[] { columnFixed, rowFixed }, new[] { location.ColumnFixed, location.RowFixed });
        }

        /// <summary>
        /// Row 0 and an address without column letters both throw ArgumentOutOfRangeException.
        /// </summary>
        [Theory]
        [InlineData("A0")]
        [InlineData("12")]
        public void ConvertToIntRejectsAnAddressWithoutColumnOrRow(string address)
        {
            Assert.Throws<ArgumentOutOfRangeException>(() => AuxConverter.ConvertToInt(address));
        }

        [Theory]
        [InlineData(0, "A")]
        [InlineData(25, "Z")]
        [InlineData(26, "AA")]
        [InlineData(701, "ZZ")]
        [InlineData(702, "AAA")]
        public void ColumnNumbersAndLettersConvertBothWays(int column, string letters)
        {
            Assert.Equal(letters, AuxConverter.ConvertColumnToStr(column));
            Assert.Equal(column, AuxConverter.ColToInt(letters.ToLower()));
            // ConvertToStr takes a zero-based row, so index 7 prints as "8"; ColToInt also accepts
            // lower-case letters.
            Assert.Equal(letters + "8", AuxConverter.ConvertToStr(column, 7));
        }

        [Theory]
        [InlineData("B4", true)]
        [InlineData("A1", true)]
        [InlineData("C2", false)]
        [InlineData("B5", false)]
        public void IsInRangeIncludesTheBorders(string location, bool expected)
        {
            Assert.Equal(expected, AuxConverter.IsInRange("A1:B4", location));
        }

        [Theory]
        [InlineData("Sheet 1!$A$1", "Sheet 1", "$A$1")]
        [InlineData("B2", null, "B2")]
        public void SplitRangeAndCellSeparatesTheSheet(string range, string sheet, string cell)
        {
            string sheetPart = "x", cellPart = "x";

            AuxConverter.SplitRangeAndCell(range, ref sheetPart, ref cellPart);

            Assert.Equal(sheet, sheetPart);
            Assert.Equal(cell, cellPart);
        }

        /// <summary>
        /// Row and column here are one-based: "A1" seen from row 2, column 2 is R[-1]C[-1], and
        /// "$A$1" becomes R1C1. Text in quotes, whole-column ranges, sheet prefixes and numbers
        /// such as 1.5 stay as written.
        /// </summary>
        [Theory]
        [InlineData("A1*2", 2, 2, "R[-1]C[-1]*2")]
        [InlineData("B3", 3, 2, "RC")]
        [InlineData("$A$1+A$1+$A1", 3, 2, "R1C1+R1C[-1]+R[-2]C1")]
        [InlineData("SUM(A1:A3)", 4, 1, "SUM(R[-3]C:R[-1]C)")]
        [InlineData("Sheet2!C5/1.5", 4, 1, "Sheet2!R[1]C[2]/1.5")]
        [InlineData("IF(A1>=\"B2\",SUM(A:A),-A2)", 1, 1, "IF(RC>=\"B2\",SUM(A:A),-R[1]C)")]
        public void ConvertToR1C1MakesAddressesRelativeToTheCell(string formula, int row, int column, string expected)
        {
            Assert.Equal(expected, AuxConverter.ConvertToR1C1(formula, row, column));
        }
    }
}
