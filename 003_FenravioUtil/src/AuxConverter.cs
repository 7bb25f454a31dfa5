/*
 * Converts between A1 cell addresses and numeric positions, and rewrites formulas into R1C1
 * notation. ConvertToInt, ColToInt and ConvertColumnToStr use zero-based columns. GetRowCol
 * returns the 1-based column and the row exactly as written, and ToR1C1 compares these directly
 * with the row and col its caller passes. ConvertToR1C1 cuts a formula into tokens at operators
 * and hands each token to ToR1C1, which uses GetRowCol to decide whether the token is a cell
 * reference. All members are static and share no state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BellaTro.Infrastructure.AppUtils;


namespace Fenravio.Util
{
    public class AuxConverter
    {
        /// <summary>
        /// This function converts an A1 style address (optionally with $ markers) to a Location
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        public static Location ConvertToInt(string s)
        {
            // Both flags start unset; the '$' markers set them here and are then stripped from the
            // string.
            Location l = new Location(0, 0, false, false);
            int i = s.IndexOf('$');

            if (i == 0) // a leading $ fixes the column
            {
                l.ColumnFixed = true;
                // The search restarts past index 0 to find a row marker: "$A$2" finds index 2 and
                // fixes the row too, while "$A2" finds -1 and fixes only the column.
                i = s.IndexOf('$', 1);
            }
            
            if (i > 0) // a later $ fixes the row
            {
                l.RowFixed = true;
            }

            s = s.Replace("$", "");

            // y is the index of the first digit, which equals the number of leading letters. With
            // no digit it is -1, which leaves the column at -1 and makes the check below throw.
            int y = GetFinalLetter(s);
            int j = 0;
            int k;

            // converting letter part
            k = 0;
            // Letters are read as base-26 digits, each worth its char code minus 64, so A counts
            // 1: "AB12" gives 1*26 + 2 = 28, which becomes column 27.
            int powered = (int)Math.Pow(26, y - 1);
            while (j < y)
            {
                k = k + (powered * (s[j] - 64));
                powered = powered / 26;
                j++;
            }
            int column = k - 1;

            // converting number part
            k = 0;
            // Digits are read with falling powers of ten from their char codes minus 48: in "AB12"
            // the digits give 12, which becomes zero-based row 11.
            powered = (int)Math.Pow(10, s.Length - y - 1);
            while (j < s.Length)
            {
                k = k + (powered * (s[j] - 48));
                powered = powered / 10;
                j++;
            }
            int row = k - 1;

            // "A0" yields row -1 and an address with no letters yields column -1. Both throw
            // ArgumentOutOfRangeException before the location is filled in.
            if (column < 0)
            {
                throw new ArgumentOutOfRangeException("Column value below zero");
            }
            l.Column = column;

            if (row < 0)
            {
                throw new ArgumentOutOfRangeException("Row value below zero");
            }
            l.Row = row;

            return l;

        }


        /// <summary>
        /// for example AA => 26
        /// </summary>
        /// <param name="col"></param>
        /// <returns></returns>
        public static int ColToInt(string col)
        {
            // Letters are uppercased and folded in base 26 with A = 1, then 1 is subtracted: for
            // "AA" the fold gives 1, then 27, and the result is 26.
            return col.ToUpper().Aggregate(0, (accumulator, letter) => accumulator * 26 + letter - 64) - 1;
        }

        /// <summary>
        /// Checks whether given location is within the given range
        /// </summary>
        /// <param name="range">For example A1:B4</param>
        /// <param name="location">For example A11</param>
        /// <returns></returns>

        public static bool IsInRange(string range, string location)
        {
            // The range is split on the configured range delimiter and only the first two parts
            // are used, so a string with no delimiter fails at split[1].
            string[] split = range.Split(AppWideConfig.MarkerConfig.RangeDelimiterMarker);

            Location i = ConvertToInt(split[0]);
            Location j = ConvertToInt(split[1]);

            Location k = ConvertToInt(location);

            // The bounds are inclusive and split[0] is taken as the top-left corner; '$' markers
            // play no part. With "A1:B4" and "A11", row 10 exceeds 3, so the result is false.
            if (i.Row <= k.Row && k.Row <= j.Row && i.Column <= k.Column && k.Column <= j.Column)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Returns the index of the first digit, which is the count of leading letters (2 for
        /// "AB12"), or -1 when the string has no digit.
        /// </summary>
        private static int GetFinalLetter(string s)
        {
            char[] numbers ={ '1', '2', '3', '4', '5', '6', '7', '8', '9', '0' };
            int i = s.IndexOfAny(numbers);

            return i;
        }


        [Obsolete("Use Location class")]
        public static string ConvertToStr(int i, int j)
        {
            // The column letters are followed by the 1-based row, so (0, 0) gives "A1".
            return ConvertColumnToStr(i) + (j + 1).ToString();
        }


        /// <summary>
        /// Example: Converts value 27 to AB.
        /// </summary>
        /// <param name="i"></param>
        /// <returns></returns>
        public static string ConvertColumnToStr(int i)
        {
            // check whether current index is larger than one character letter
            if (i < 26)
                return ConvertToLetter(i).ToString();

            // Column names count in base 26 with no zero digit, which is why 1 is subtracted
            // before recursing. 27 gives mod 1 and remainder 1, so the result is
            // ConvertColumnToStr(0) + 'B' = "AB". 26 gives "AA" and 701 gives "ZZ".
            int mod = i / 26;
            int remainder = i - (mod * 26);
            return ConvertColumnToStr(mod - 1) + ConvertToLetter(remainder);
        }

        private static char ConvertToLetter(int i)
        {
            char letter = (char)(i + 65); // 65 is ASCII for A
            return letter;
        }

        /// <summary>
        /// Filter out $ characters
        /// </summary>
        /// <param name="formula"></param>
        /// <returns></returns>
        public static string RemoveDollar(string formula)
        {
            int i;
            // Removes one '$' per pass until none is left; a formula without any '$' comes back
            // unchanged.
            while ((i = formula.IndexOf('$')) != -1)
            {
                formula = formula.Remove(i, 1);
            }
            return formula;
        }

        public static void SplitRangeAndCell(string range, ref string worksheetString, ref string cellString)
        {
            // The split happens at the first '!': "Sheet1!A1" gives "Sheet1" and "A1". Without a
            // '!', the worksheet is null and the whole string is the cell.
            if (!range.Contains("!"))
            {
                worksheetString = null;
                cellString = range;
            }
            else
            {
                int i = range.IndexOf("!") + 1;
                worksheetString = range.Substring(0, i - 1);
                cellString = range.Substring(i, range.Length - i);
            }
        }
        
        /// <summary>
        /// Returns the column with A = 1 and the row as written, so "B3" gives col 2 and row 3. It
        /// returns true only when both letters and digits are present and the row parses. With
        /// throwException false, a bad character returns false with both values set to 0.
        /// </summary>
        internal static bool GetRowCol(string address, out int row, out int col, bool throwException)
        {
            bool letterPart = true;
            string rowPart = "";
            string colPart = "";
            col = 0;

            // Only the first cell of a range is kept, and then the sheet prefix is dropped:
            // "Sheet1!$B$3:C4" becomes "$B$3".
            if (address.IndexOf(':') > 0)
            {
                address = address.Substring(0, address.IndexOf(':'));
            }
            if (address.Contains("!"))
            {
                address = address.Substring(address.IndexOf("!") + 1, address.Length - address.IndexOf("!") - 1);
            }

            for (int i = 0; i < address.Length; ++i)
            {
                // Up to four uppercase letters are accepted, and only before the first digit. A
                // letter after a digit, a fifth letter, a lowercase letter or any other character
                // apart from '$' goes to the error branch.
                if ((address[i] >= 'A' && address[i] <= 'Z') && letterPart != false && colPart.Length <= 3)
                {
                    colPart += address[i];
                }
                else if (address[i] >= '0' && address[i] <= '9')
                {
                    rowPart += address[i];
                    letterPart = false;
                }
                else if (address[i] == '$')
                {
                    continue;
                }
                else
                {
                    if (throwException)
                    {
                        throw new Exception(String.Format("Invalid Address format {0}", address));
                    }
                    else
                    {
                        row = 0;
                        col = 0;
                        return false;
                    }
                }
            }

            if (colPart != "")
            {
                int power = colPart.Length - 1;
                for (int i = power; i >= 0; --i)
                {
                    // The rightmost letter has weight 1: "AB" gives 2 + 1*26 = 28, one more than
                    // the zero-based 27 from ConvertToInt.
                    col += (int)((colPart[i] - 64) * (int)Math.Pow(26, power - i));
                }
            }
            else
            {
                col = 0;
                // Digits alone, such as "5", are still parsed into row, but the method reports
                // false so that the token is not treated as a reference.
                int.TryParse(rowPart, out row);
                return false;
            }

            if (rowPart == "")
            {
                row = 0;
                return false;
            }



            return int.TryParse(rowPart, out row);
        }

        /// <summary>
        /// Builds "R...C..." for a reference token relative to the 1-based row and col it is given.
        /// The worksheet variable holds the output prefix: the sheet name with its '!' followed by
        /// 'R'. Tokens that GetRowCol rejects, such as function names or numbers, are returned
        /// unchanged.
        /// </summary>
        private static string ToR1C1(string part, int row, int col)
        {
            int i, j;

            string partWithoutSheetMarker = part;
            string worksheet; 

            if (part.Contains("!"))
            {
                worksheet = part.Substring(0, part.IndexOf("!") + 1) + "R";
                partWithoutSheetMarker = part.Substring(part.IndexOf("!") + 1, part.Length - part.IndexOf("!") - 1);
            }
            else
            {
                worksheet = "R";
            }

            // The full part is passed because GetRowCol strips the sheet prefix itself.
            if (GetRowCol(part, out i, out j, false))
            {
                // A '$' after the first character marks an absolute row ("B$3", "$B$3"), which is
                // written as a plain number. Otherwise the offset goes in brackets and is left out
                // when it is zero. At row 1, col 1: "B3" gives "R[2]C[1]", "$B$3" gives "R3C2" and
                // "A1" gives "RC".
                if (partWithoutSheetMarker.IndexOf('$', 1) > 0)
                {
                    worksheet += i.ToString();
                }
                else if (i - row != 0)
                {
                    worksheet += "[" + (i - row) + "]";
                }

                // A leading '$' marks an absolute column, written as the plain column number.
                if (partWithoutSheetMarker.StartsWith("$"))
                {
                    return worksheet + "C" + j;
                }
                else if (j - col != 0)
                {
                    return worksheet + "C" + "[" + (j - col) + "]";
                }
                return worksheet + "C";
            }
            return part;
        }

        /// <summary>
        /// Characters gather into a token until an operator or separator appears; the token then
        /// goes through ToR1C1 and the operator is appended after it. For example, "=A1+$B$2" at
        /// row 1, col 1 becomes "=RC+R2C2".
        /// </summary>
        public static string ConvertToR1C1(string formula, int row, int col)
        {
            bool insideEnclosedString = false;
            string result = "";
            string previous = "";

            // Spaces outside quoted strings are dropped below; those inside are kept.
            if (formula == "")
                return "";

            for (int i = 0; i < formula.Length; ++i)
            {
                char c = formula[i];
                if (c == '"')
                {
                    // finalize previous string
                    if (insideEnclosedString == false && previous != "")
                    {
                        result += ToR1C1(previous, row, col);
                        previous = "";
                    }
                    insideEnclosedString = !insideEnclosedString;
                    result += c;
                }
                else
                {
                    if (insideEnclosedString)
                    {
                        result += c;
                    }
                    else
                    {
                        switch (c)
                        {
                            case '-':
                            case '+':
                            case '*':
                            case '/':
                            case '=':
                            case '^':
                            case ',':
                            case ':':
                            case '<':
                            case '>':
                            case '(':
                            case ')':
                            case '&':
                                // An operator right after '[' stays inside the token, so bracketed
                                // offsets such as "[-1]" are kept intact.
                                if (i == 0 || formula[i - 1] != '[')
                                {
                                    result += ToR1C1(previous, row, col) + c;
                                    previous = "";
                                }
                                else
                                {
                                    previous += c;
                                }
                                break;
                            case ' ':
                                break;
                            // '!' is not a separator, so a sheet-qualified reference stays one
                            // token and ToR1C1 keeps its sheet prefix.
                            default:
                                previous += c;
                                break;
                        }
                    }
                }



            }

            // The last token has no operator after it, so it is flushed here.
            if (previous != "")
            {
                result += ToR1C1(previous, row, col);
            }


            return result;
        }


    }
}
