/*
 * Turns a formula into a tree of Node objects by recursive descent over a token list made once in
 * the constructor. Parse creates a parser, descends from the loosest binary level down to
 * operands, and then requires the End token. Current, Advance and Expect share one cursor into the
 * tokens. Every syntax error is raised through Tokenizer.Failure with the position of the
 * offending token. Addresses joined by ":" are merged into one reference spanning both.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;
using Fenravio.Util;

namespace Fenravio.Parsing
{
    /// <summary>
    /// Recursive-descent parser from tokens to a parse tree. Binding from loose to tight:
    /// comparisons, "&amp;", "+ -", "* /", "^", postfix "%", prefix "+ -", intersection " ",
    /// range ":", then operands; a "," inside bare parentheses is a union.
    /// </summary>
    internal sealed class FormulaParser
    {
        /// <summary>
        /// Row 0 binds loosest: ParseExpression(level) takes its operands from level + 1, so in
        /// "1+2*3" the "+" gets "2*3" as its right operand.
        /// </summary>
        private static readonly string[][] BinaryLevels =
        {
            new[] { "=", "<>", "<", ">", "<=", ">=" },
            new[] { "&" },
            new[] { "+", "-" },
            new[] { "*", "/" },
            new[] { "^" }
        };

        /// <summary>
        /// Removes stored prefixes, repeated and in any case, from a function name, so
        /// "_xlfn.concat" ends up as "CONCAT".
        /// </summary>
        private static readonly Regex StoredPrefix = new Regex(@"^(?:_xlfn\.|_xlws\.)+", RegexOptions.IgnoreCase);

        private readonly string _formula;
        private readonly List<Token> _tokens;
        /// <summary>
        /// The cursor into _tokens; it only moves forward.
        /// </summary>
        private int _index;

        private FormulaParser(string formula)
        {
            _formula = formula;
            // The whole formula is tokenized up front, so a tokenizer failure surfaces before any
            // parsing.
            _tokens = new Tokenizer(formula).Tokenize();
        }

        private Token Current
        {
            // Advance stops on an End token, so once reached, Current keeps returning it.
            get { return _tokens[_index]; }
        }

        /// <summary>
        /// Parses a formula without its leading "="; throws InvalidDataException when it is none.
        /// </summary>
        public static Node Parse(string formula)
        {
            // Empty or blank text fails at position 0 without tokenizing.
            if (string.IsNullOrWhiteSpace(formula))
            {
                throw Tokenizer.Failure(formula, 0);
            }

            var parser = new FormulaParser(formula);
            Node root = parser.ParseExpression();
            // Leftover tokens fail here, so "1+2)" throws at the position of ")".
            parser.Expect(TokenKind.End);
            return root;
        }

        private Node ParseExpression(int level = 0)
        {
            // Past the last binary row, parsing falls to postfix "%", prefix signs, intersection
            // and range.
            if (level == BinaryLevels.Length)
            {
                return ParsePercent();
            }

            Node left = ParseExpression(level + 1);
            // The loop makes each level left-associative: "1-2-3" becomes (1-2)-3.
            while (Current.Kind == TokenKind.Operator && System.Array.IndexOf(BinaryLevels[level], Current.Value) >= 0)
            {
                Token op = Advance();
                Node right = ParseExpression(level + 1);
                // The node's position is the operator's, not the left operand's.
                left = new OperationNode(op.Position, op.Value, false, new List<Node> { left, right });
            }

            return left;
        }

        private Node ParsePercent()
        {
            Node node = ParseUnary();
            // Repeats nest, so "5%%" gives two "%" nodes.
            while (IsOperator("%"))
            {
                node = new OperationNode(Advance().Position, "%", false, new List<Node> { node });
            }

            return node;
        }

        private Node ParseUnary()
        {
            // Signs bind tighter than "^", so "-2^2" parses as (-2)^2; "--1" nests two nodes.
            if (IsOperator("+") || IsOperator("-"))
            {
                Token op = Advance();
                return new OperationNode(op.Position, op.Value, false, new List<Node> { ParseUnary() });
            }

            return ParseIntersection();
        }

        private Node ParseIntersection()
        {
            Node node = ParseRange();
            // An intersection is seen only when the character just before the next reference,
            // function or "(" is whitespace; "A1:B5 B2:C3" joins both ranges with the position of
            // that space.
            while ((Current.Kind == TokenKind.Reference || Current.Kind == TokenKind.Function || Current.Kind == TokenKind.OpenParen) && char.IsWhiteSpace(_formula[Current.Position - 1]))
            {
                node = new PartsNode(Current.Position - 1, new List<Node> { node, ParseRange() });
            }

            return node;
        }

        private Node ParseRange()
        {
            Node node = ParsePrimary();
            while (IsOperator(":"))
            {
                Token op = Advance();
                // Chains fold left, so "A1:B2:C3" merges the first pair before the third part.
                node = Range(op.Position, node, ParsePrimary());
            }

            return node;
        }

        /// <summary>
        /// Two parts joined by ":": one reference spanning both when both are addresses with the
        /// same sheets and book, otherwise both parts.
        /// </summary>
        private static Node Range(int position, Node left, Node right)
        {
            ParserReference first = (left as ReferenceNode)?.Reference, last = (right as ReferenceNode)?.Reference;
            // Anything other than two addresses on the same sheets and book stays two parts;
            // "A1:INDEX(B:B,2)" keeps the call as its own node.
            if (first == null || last == null || first.MinLocation == null || last.MinLocation == null || first.Worksheet != last.Worksheet || first.LastWorksheet != last.LastWorksheet || first.FileName != last.FileName)
            {
                return new PartsNode(position, new List<Node> { left, right });
            }

            var reference = new ParserReference
            {
                ReferenceType = first.ReferenceType == last.ReferenceType && first.ReferenceType != ReferenceType.Cell ? first.ReferenceType : ReferenceType.CellRange,
                Worksheet = first.Worksheet,
                LastWorksheet = first.LastWorksheet,
                FileName = first.FileName,
                MinLocation = Corner(first.MinLocation, last.MinLocation, true),
                MaxLocation = Corner(first.MaxLocation, last.MaxLocation, false)
            };
            // The location text drops every "$", so "$A$1:B2" is stored as "A1:B2".
            reference.LocationString = reference.ToString().Replace("$", "");
            return new ReferenceNode(left.Position, reference);
        }

        /// <summary>
        /// The upper left corner of two locations, or the lower right one; each axis keeps its "$".
        /// </summary>
        private static Location Corner(Location one, Location other, bool upperLeft)
        {
            // Column and row are picked separately: A5 and C2 give A2 as the upper left and C5 as
            // the lower right, each axis keeping its own "$".
            Location column = (one.Column <= other.Column) == upperLeft ? one : other;
            Location row = (one.Row <= other.Row) == upperLeft ? one : other;
            return new Location(column.Column, row.Row, column.ColumnFixed, row.RowFixed);
        }

        private Node ParsePrimary()
        {
            Token token = Advance();
            switch (token.Kind)
            {
                case TokenKind.Reference:
                    return new ReferenceNode(token.Position, token.Reference);
                case TokenKind.Function:
                    return ParseArguments(token);
                case TokenKind.OpenParen:
                    // Parentheses around one expression add no node and no depth; commas inside
                    // them build a union.
                    var parts = new List<Node> { ParseExpression() };
                    while (Current.Kind == TokenKind.Comma)
                    {
                        Advance();
                        parts.Add(ParseExpression());
                    }

                    Expect(TokenKind.CloseParen);
                    return parts.Count == 1 ? parts[0] : new PartsNode(token.Position, parts);
                case TokenKind.OpenBrace:
                    return ParseArray(token);
                default:
                    return Constant(token, false);
            }
        }

        private Node ParseArguments(Token function)
        {
            var arguments = new List<Node>();
            // "F()" gets no arguments, while "F(,)" gets two Missing ones.
            if (Current.Kind != TokenKind.CloseParen)
            {
                while (true)
                {
                    // An empty argument becomes a Missing constant at the comma or ")", as in the
                    // middle of "IF(A1,,B1)".
                    bool empty = Current.Kind == TokenKind.Comma || Current.Kind == TokenKind.CloseParen;
                    arguments.Add(empty ? new ConstantNode(Current.Position, ConstantKind.Missing, "") : ParseExpression());
                    if (Current.Kind != TokenKind.Comma)
                    {
                        break;
                    }

                    Advance();
                }
            }

            Token close = Expect(TokenKind.CloseParen);
            // The call as written, from its name through its ")", with any prefix and the original
            // case.
            string text = _formula.Substring(function.Position, close.Position + 1 - function.Position);
            // The name is stored without prefix and in upper case, which is how FormulaAnalyzer
            // compares names such as "IF".
            return new OperationNode(function.Position, StoredPrefix.Replace(function.Value, "").ToUpperInvariant(), true, arguments, text);
        }

        private Node ParseArray(Token open)
        {
            var items = new List<Node>();
            while (true)
            {
                // Only "-" may precede an array item, and "," and ";" are both accepted as
                // separators, so rows are flattened into one list.
                bool negative = IsOperator("-");
                if (negative)
                {
                    Advance();
                }

                // A reference or any other non-constant token in an array fails inside Constant at
                // its position.
                items.Add(Constant(Advance(), negative));
                if (Current.Kind != TokenKind.Comma && Current.Kind != TokenKind.Semicolon)
                {
                    break;
                }

                Advance();
            }

            Expect(TokenKind.CloseBrace);
            return new PartsNode(open.Position, items);
        }

        /// <summary>
        /// The node of a constant token; a negated one must be a number.
        /// </summary>
        private Node Constant(Token token, bool negative)
        {
            if (token.Kind == TokenKind.Number)
            {
                // The sign is applied after parsing, so "{-1.5}" holds -1.5.
                return new NumberNode(token.Position, (negative ? -1 : 1) * ToNumber(token.Value));
            }

            // A negated non-number maps to End and hits the default, so "{-"a"}" fails.
            switch (negative ? TokenKind.End : token.Kind)
            {
                case TokenKind.Text:
                    return new ConstantNode(token.Position, ConstantKind.Text, token.Value);
                case TokenKind.Logical:
                    return new ConstantNode(token.Position, ConstantKind.Logical, token.Value);
                case TokenKind.Error:
                    return new ConstantNode(token.Position, ConstantKind.Error, token.Value);
                default:
                    throw Tokenizer.Failure(_formula, token.Position);
            }
        }

        private static double ToNumber(string text)
        {
            // The invariant culture reads "1.5" the same on any machine, and Float allows
            // exponents such as "1E3".
            return double.Parse(text, NumberStyles.Float, CultureInfo.InvariantCulture);
        }

        private bool IsOperator(string value)
        {
            return Current.Kind == TokenKind.Operator && Current.Value == value;
        }

        private Token Advance()
        {
            Token token = Current;
            // Staying on End means that the loops that check Current stop at the end instead of
            // running past the list.
            if (token.Kind != TokenKind.End)
            {
                _index++;
            }

            return token;
        }

        private Token Expect(TokenKind kind)
        {
            if (Current.Kind != kind)
            {
                // The failure carries the position of the unexpected token, not the position where
                // the construct began.
                throw Tokenizer.Failure(_formula, Current.Position);
            }

            return Advance();
        }
    }
}
