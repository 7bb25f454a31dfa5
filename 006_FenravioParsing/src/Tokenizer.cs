/*
 * Splits a formula string into a flat list of tokens in one left-to-right pass, with `_position`
 * as the cursor that every reader advances and none resets, so an instance serves one Tokenize
 * call. Tokenize skips whitespace and calls NextToken until the text ends, then appends an End
 * token. NextToken dispatches on the first character: punctuation goes to Single, quotes to
 * ReadString, "#" to ReadError, and a sheet or book prefix is parsed into a ParserReference before
 * ReadOperand reads what follows it. ReadOperand tries an A1-style area first, checked against the
 * sheet bounds by SetArea and Axis, then an identifier, which becomes a table reference, function,
 * logical value or defined name. Text that fits no rule ends in the InvalidDataException built by
 * Failure.
 */
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using Fenravio.Util;

namespace Fenravio.Parsing
{
    /// <summary>
    /// The kinds of formula tokens.
    /// </summary>
    internal enum TokenKind
    {
        Number,
        Text,
        Logical,
        Error,
        Reference,
        Function,
        Operator,
        OpenParen,
        CloseParen,
        Comma,
        Semicolon,
        OpenBrace,
        CloseBrace,
        End
    }

    /// <summary>
    /// One token: its kind, its value and where it starts in the formula.
    /// </summary>
    internal sealed class Token
    {
        public Token(TokenKind kind, string value, int position, ParserReference reference = null)
        {
            Kind = kind;
            Value = value;
            Position = position;
            Reference = reference;
        }

        /// <summary>The kind of token.</summary>
        public TokenKind Kind { get; }

        /// <summary>The text as written; unquoted for strings, without "(" for functions.</summary>
        public string Value { get; }

        /// <summary>The index of the first character in the formula.</summary>
        public int Position { get; }

        /// <summary>The reference or name, for Reference tokens; null for a table reference.</summary>
        public ParserReference Reference { get; }
    }

    /// <summary>
    /// Splits a formula (without the leading "=") into tokens. A cell address, a range, whole
    /// rows or columns, a defined name and a table reference, each with its sheet or book prefix,
    /// become one Reference token; a table reference names no cells and holds no reference.
    /// </summary>
    internal sealed class Tokenizer
    {
        /// <summary>
        /// The largest zero-based column and row indexes SetArea accepts; they are also the far
        /// edge given to the open axis of a whole-row or whole-column range.
        /// </summary>
        private const int MaxColumn = 16383;
        private const int MaxRow = 1048575;
        /// <summary>
        /// A sheet name starts with a letter, underscore or backslash; a column is an optional "$"
        /// and one to three letters; a row is an optional "$" and digits.
        /// </summary>
        private const string SheetName = @"[\p{L}_\\][\p{L}\p{N}_.]*";
        private const string Column = @"\$?[A-Za-z]{1,3}";
        private const string Row = @"\$?[0-9]+";

        /// <summary>
        /// Each pattern starts with \G, so it matches only at the index it is given, never later in
        /// the text. Inside quotes a doubled quote stands for one, and group 1 holds the text
        /// between the quotes.
        /// </summary>
        private static readonly Regex QuotedPrefix = new Regex(@"\G'((?:[^']|'')+)'!");
        /// <summary>
        /// An optional [book] and an optional sheet or sheet:sheet, then "!"; a bare "!" also
        /// matches, which NextToken rejects by length.
        /// </summary>
        private static readonly Regex UnquotedPrefix = new Regex(@"\G((?:\[[^\]]+\])?(?:" + SheetName + "(?::" + SheetName + ")?)?)!");
        /// <summary>
        /// Splits prefix text into the book (inside the last bracket pair), the first sheet and the
        /// part after the first colon; "[Book1.xlsx]Sheet1:Sheet3" gives book "Book1.xlsx", first
        /// "Sheet1", last "Sheet3".
        /// </summary>
        private static readonly Regex PrefixParts = new Regex(@"^(?:.*\[(?<book>[^\]]*)\])?(?<first>[^:]*)(?::(?<last>.*))?$");
        /// <summary>
        /// Three alternatives tried in order: a cell with an optional second cell, column:column,
        /// and row:row. "A:C" fails the first (no row digits) and takes the second; "3:5" reaches
        /// the third.
        /// </summary>
        private static readonly Regex Area = new Regex(@"\G(?:(?<c1>" + Column + ")(?<r1>" + Row + ")(?::(?<c2>" + Column + ")(?<r2>" + Row + "))?|(?<c1>" + Column + "):(?<c2>" + Column + ")|(?<r1>" + Row + "):(?<r2>" + Row + "))");
        private static readonly Regex Identifier = new Regex(@"\G[\p{L}_\\][\p{L}\p{N}_.?\\]*");
        /// <summary>
        /// Digits with an optional point and fraction, or a leading point, then an optional
        /// exponent; "1." and ".5e3" both match.
        /// </summary>
        private static readonly Regex Number = new Regex(@"\G(?:[0-9]+\.?[0-9]*|\.[0-9]+)(?:[eE][+-]?[0-9]+)?");
        private static readonly Regex ErrorLiteral = new Regex(@"\G#(?:NULL!|DIV/0!|VALUE!|REF!|NAME\?|NUM!|N/A|GETTING_DATA|SPILL!|CALC!|FIELD!|BLOCKED!|CONNECT!|BUSY!|UNKNOWN!)", RegexOptions.IgnoreCase);
        /// <summary>
        /// A bracket group that may nest one level, where "'" escapes the next character, as in
        /// "[[#This Row],[Amount]]".
        /// </summary>
        private static readonly Regex TableSpecifier = new Regex(@"\G\[(?:[^\[\]']|'.|\[(?:[^\[\]']|'.)*\])*\]");
        /// <summary>
        /// Two-character comparisons come first so "&lt;=" is not split into "&lt;" and "=".
        /// </summary>
        private static readonly Regex Operator = new Regex(@"\G(?:<>|<=|>=|[-+*/^&=<>%:])");

        private readonly string _formula;
        private int _position;

        public Tokenizer(string formula)
        {
            _formula = formula;
        }

        /// <summary>
        /// All tokens of the formula, ending with an End token.
        /// </summary>
        public List<Token> Tokenize()
        {
            var tokens = new List<Token>();
            while (true)
            {
                while (_position < _formula.Length && char.IsWhiteSpace(_formula[_position]))
                {
                    _position++;
                }

                // An empty or all-blank formula yields a list holding only the End token, at the
                // formula's length.
                if (_position == _formula.Length)
                {
                    tokens.Add(new Token(TokenKind.End, "", _position));
                    return tokens;
                }

                tokens.Add(NextToken());
            }
        }

        private Token NextToken()
        {
            int start = _position;
            char c = _formula[start];
            switch (c)
            {
                case '"':
                    return ReadString();
                case '(':
                    return Single(TokenKind.OpenParen);
                case ')':
                    return Single(TokenKind.CloseParen);
                case ',':
                    return Single(TokenKind.Comma);
                case ';':
                    return Single(TokenKind.Semicolon);
                case '{':
                    return Single(TokenKind.OpenBrace);
                case '}':
                    return Single(TokenKind.CloseBrace);
                case '#':
                    return ReadError(start);
            }

            // An address is tried before a number because a digit may start a row range such as
            // "3:5"; "1.5" and "12" match no area or identifier, so ReadOperand returns null
            // without moving and they become Number tokens.
            if (char.IsDigit(c) || c == '.')
            {
                return ReadOperand(null) ?? new Token(TokenKind.Number, Take(Number), start);
            }

            Match prefix = c == '\'' ? QuotedPrefix.Match(_formula, start) : UnquotedPrefix.Match(_formula, start);
            // Length 1 is a bare "!", which is no prefix; such text falls through to the operator
            // read.
            if (prefix.Success && prefix.Length > 1)
            {
                _position += prefix.Length;
                // Doubled quotes are undone before splitting, so "'Q1''s data'!A1" gives the sheet
                // "Q1's data". An empty first part, as in "[Book.xlsx]!Rate", leaves Worksheet
                // null.
                var parts = PrefixParts.Match(prefix.Groups[1].Value.Replace("''", "'"));
                var reference = new ParserReference
                {
                    FileName = parts.Groups["book"].Success ? parts.Groups["book"].Value : null,
                    Worksheet = parts.Groups["first"].Value.Length > 0 ? parts.Groups["first"].Value : null,
                    LastWorksheet = parts.Groups["last"].Success ? parts.Groups["last"].Value : null
                };
                // "Sheet1!#REF!" becomes one Error token whose value keeps the prefix; an unknown
                // error text throws from Take.
                if (_position < _formula.Length && _formula[_position] == '#')
                {
                    Take(ErrorLiteral);
                    return new Token(TokenKind.Error, _formula.Substring(start, _position - start), start);
                }

                // A prefix must be followed by an operand; otherwise the failure points just past
                // the prefix.
                return ReadOperand(reference) ?? throw Failure(_formula, _position);
            }

            // Text starting like a name or a "$"-fixed address must yield an operand; a lone "$"
            // fails here at its own index.
            if (c == '$' || char.IsLetter(c) || c == '_' || c == '\\')
            {
                return ReadOperand(null) ?? throw Failure(_formula, start);
            }

            // Anything left must be an operator, or Take throws.
            return new Token(TokenKind.Operator, Take(Operator), start);
        }

        /// <summary>
        /// Reads an error value; "#REF!" followed by an address or a name, as Excel writes a
        /// reference to a deleted sheet, is one error token.
        /// </summary>
        private Token ReadError(int start)
        {
            // After "#REF!" a following address or name, as in "#REF!A1", is consumed into the
            // error text and its token dropped. The non-null reference makes it count as prefixed,
            // so a name there is read neither as a function nor as TRUE or FALSE. When nothing
            // follows, ReadOperand returns null without moving.
            if (Take(ErrorLiteral).ToUpperInvariant() == "#REF!")
            {
                ReadOperand(new ParserReference());
            }

            return new Token(TokenKind.Error, _formula.Substring(start, _position - start), start);
        }

        /// <summary>
        /// Reads an address, a name, a function or a logical value after an optional prefix
        /// (whose sheets and book the given reference already holds); null when none is there.
        /// </summary>
        private Token ReadOperand(ParserReference reference)
        {
            int start = _position;
            bool prefixed = reference != null;
            reference = reference ?? new ParserReference();
            Match area = Area.Match(_formula, start);
            // An address counts only when no name character follows it and it lies on the sheet:
            // "LOG10(" matches as column LOG, row 10, but the "(" sends it on to become a
            // function. "A0" and "A1048577" fail SetArea and become names.
            if (area.Success && !IsNameChar(start + area.Length) && SetArea(reference, area))
            {
                _position += area.Length;
                // LocationString drops "$" ("$A$1:B5" gives "A1:B5"), while the token value keeps
                // the text as written.
                reference.LocationString = area.Value.Replace("$", "");
                return new Token(TokenKind.Reference, area.Value, start, reference);
            }

            Match name = Identifier.Match(_formula, start);
            if (!name.Success)
            {
                return null;
            }

            _position += name.Length;
            // A name followed by "[" is a structured table reference; its token carries no
            // ParserReference, and any prefix read before it is dropped.
            if (_position < _formula.Length && _formula[_position] == '[')
            {
                Take(TableSpecifier);
                return new Token(TokenKind.Reference, _formula.Substring(start, _position - start), start);
            }

            // The "(" is consumed into the Function token, so no OpenParen token follows; the
            // matching ")" still comes as a CloseParen. After a prefix a name is never a function.
            if (!prefixed && _position < _formula.Length && _formula[_position] == '(')
            {
                _position++;
                return new Token(TokenKind.Function, name.Value, start);
            }

            // TRUE and FALSE match in any case and are stored in upper case; after a prefix, as in
            // "Sheet1!TRUE", they are names.
            string upper = name.Value.ToUpperInvariant();
            if (!prefixed && (upper == "TRUE" || upper == "FALSE"))
            {
                return new Token(TokenKind.Logical, upper, start);
            }

            // Any other identifier is a defined name, keeping the sheet and book of its prefix.
            reference.ReferenceType = ReferenceType.NamedRangeRef;
            reference.Name = name.Value;
            return new Token(TokenKind.Reference, name.Value, start, reference);
        }

        /// <summary>
        /// Fills type and locations from an address match; false when a column or row is out of
        /// the sheet. The axis a whole row or column spans runs over the sheet and counts as fixed.
        /// </summary>
        private static bool SetArea(ParserReference reference, Match area)
        {
            Group c1 = area.Groups["c1"], c2 = area.Groups["c2"], r1 = area.Groups["r1"], r2 = area.Groups["r2"];
            var column1 = Axis(c1, true, 0);
            // The second corner copies the first for a single cell and takes the whole-sheet edge
            // when the axis is missing. "3:5" gives columns 0 to MaxColumn, both fixed, and rows 2
            // to 4.
            var column2 = c2.Success || !c1.Success ? Axis(c2, true, MaxColumn) : column1;
            var row1 = Axis(r1, false, 0);
            var row2 = r2.Success || !r1.Success ? Axis(r2, false, MaxRow) : row1;
            // A row index of -1 comes from row "0" or from digits too long for int.TryParse, as in
            // "A99999999999", so both are rejected.
            if (column1.Index > MaxColumn || column2.Index > MaxColumn || row1.Index < 0 || row1.Index > MaxRow || row2.Index < 0 || row2.Index > MaxRow)
            {
                return false;
            }

            // Each axis is sorted on its own and every index keeps its own "$" flag. "$B5:A$1"
            // gives the upper left corner column A (not fixed) with row 1 (fixed), and the lower
            // right corner column B (fixed) with row 5 (not fixed).
            var left = column1.Index <= column2.Index ? column1 : column2;
            var right = column1.Index <= column2.Index ? column2 : column1;
            var top = row1.Index <= row2.Index ? row1 : row2;
            var bottom = row1.Index <= row2.Index ? row2 : row1;
            // No column means whole rows and no row means whole columns; otherwise a second corner
            // makes a CellRange, so "A1:A1" is a range, not a Cell.
            reference.ReferenceType = !c1.Success ? ReferenceType.Row : !r1.Success ? ReferenceType.Column : c2.Success ? ReferenceType.CellRange : ReferenceType.Cell;
            reference.MinLocation = new Location(left.Index, top.Index, left.Fixed, top.Fixed);
            reference.MaxLocation = new Location(right.Index, bottom.Index, right.Fixed, bottom.Fixed);
            return true;
        }

        private static (int Index, bool Fixed) Axis(Group group, bool isColumn, int whole)
        {
            // A missing part stands for the whole sheet and counts as fixed.
            if (!group.Success)
            {
                return (whole, true);
            }

            string text = group.Value.TrimStart('$');
            // Row text is one-based and stored zero-based: "$12" gives index 11, fixed.
            int index = isColumn ? AuxConverter.ColToInt(text) : (int.TryParse(text, out int row) ? row - 1 : -1);
            return (index, group.Value[0] == '$');
        }

        private bool IsNameChar(int index)
        {
            if (index >= _formula.Length)
            {
                return false;
            }

            char c = _formula[index];
            // These characters show that the matched address continues as a longer name, a
            // function call or a sheet prefix; the end of the text counts as no continuation.
            return char.IsLetterOrDigit(c) || c == '_' || c == '.' || c == '(' || c == '!' || c == '?' || c == '\\';
        }

        private Token ReadString()
        {
            int start = _position;
            var text = new System.Text.StringBuilder();
            for (int i = start + 1; i < _formula.Length; i++)
            {
                if (_formula[i] != '"')
                {
                    // A doubled quote inside the string stands for one: the text "say ""hi"""
                    // gives the value say "hi".
                    text.Append(_formula[i]);
                }
                else if (i + 1 < _formula.Length && _formula[i + 1] == '"')
                {
                    text.Append('"');
                    i++;
                }
                else
                {
                    _position = i + 1;
                    return new Token(TokenKind.Text, text.ToString(), start);
                }
            }

            // A string without a closing quote fails at its opening quote.
            throw Failure(_formula, start);
        }

        private Token Single(TokenKind kind)
        {
            _position++;
            return new Token(kind, _formula.Substring(_position - 1, 1), _position - 1);
        }

        /// <summary>
        /// Used where the token kind is already known: it matches at the cursor, advances past the
        /// match, or throws.
        /// </summary>
        private string Take(Regex regex)
        {
            Match match = regex.Match(_formula, _position);
            if (!match.Success)
            {
                throw Failure(_formula, _position);
            }

            _position += match.Length;
            return match.Value;
        }

        /// <summary>
        /// The exception for text that is not a formula.
        /// </summary>
        public static InvalidDataException Failure(string formula, int position)
        {
            return new InvalidDataException("Not a formula at position " + position + ": " + formula);
        }
    }
}
