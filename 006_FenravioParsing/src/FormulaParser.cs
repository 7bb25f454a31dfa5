using System.Collections.Generic;
using System.Globalization;

namespace Fenravio.Parsing
{
    /// <summary>
    /// Recursive-descent parser from tokens to a parse tree. Binding from loose to tight:
    /// comparisons, "&amp;", "+ -", "* /", "^", postfix "%", prefix "+ -", then operands.
    /// </summary>
    internal sealed class FormulaParser
    {
        private static readonly string[][] BinaryLevels =
        {
            new[] { "=", "<>", "<", ">", "<=", ">=" },
            new[] { "&" },
            new[] { "+", "-" },
            new[] { "*", "/" },
            new[] { "^" }
        };

        private readonly string _formula;
        private readonly List<Token> _tokens;
        private int _index;

        private FormulaParser(string formula)
        {
            _formula = formula;
            _tokens = new Tokenizer(formula).Tokenize();
        }

        private Token Current
        {
            get { return _tokens[_index]; }
        }

        /// <summary>
        /// Parses a formula without its leading "="; throws InvalidDataException when it is none.
        /// </summary>
        public static Node Parse(string formula)
        {
            if (string.IsNullOrWhiteSpace(formula))
            {
                throw Tokenizer.Failure(formula, 0);
            }

            var parser = new FormulaParser(formula);
            Node root = parser.ParseExpression();
            parser.Expect(TokenKind.End);
            return root;
        }

        private Node ParseExpression(int level = 0)
        {
            if (level == BinaryLevels.Length)
            {
                return ParsePercent();
            }

            Node left = ParseExpression(level + 1);
            while (Current.Kind == TokenKind.Operator && System.Array.IndexOf(BinaryLevels[level], Current.Value) >= 0)
            {
                Token op = Advance();
                Node right = ParseExpression(level + 1);
                left = new OperationNode(op.Position, op.Value, false, new List<Node> { left, right });
            }

            return left;
        }

        private Node ParsePercent()
        {
            Node node = ParseUnary();
            while (IsOperator("%"))
            {
                node = new OperationNode(Advance().Position, "%", false, new List<Node> { node });
            }

            return node;
        }

        private Node ParseUnary()
        {
            if (IsOperator("+") || IsOperator("-"))
            {
                Token op = Advance();
                return new OperationNode(op.Position, op.Value, false, new List<Node> { ParseUnary() });
            }

            return ParsePrimary();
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
                    Node inner = ParseExpression();
                    Expect(TokenKind.CloseParen);
                    return inner;
                case TokenKind.OpenBrace:
                    return ParseArray(token);
                default:
                    return Constant(token, false);
            }
        }

        private Node ParseArguments(Token function)
        {
            var arguments = new List<Node>();
            if (Current.Kind != TokenKind.CloseParen)
            {
                while (true)
                {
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
            string text = _formula.Substring(function.Position, close.Position + 1 - function.Position);
            return new OperationNode(function.Position, function.Value.ToUpperInvariant(), true, arguments, text);
        }

        private Node ParseArray(Token open)
        {
            var items = new List<Node>();
            while (true)
            {
                bool negative = IsOperator("-");
                if (negative)
                {
                    Advance();
                }

                items.Add(Constant(Advance(), negative));
                if (Current.Kind != TokenKind.Comma && Current.Kind != TokenKind.Semicolon)
                {
                    break;
                }

                Advance();
            }

            Expect(TokenKind.CloseBrace);
            return new ArrayNode(open.Position, items);
        }

        /// <summary>
        /// The node of a constant token; a negated one must be a number.
        /// </summary>
        private Node Constant(Token token, bool negative)
        {
            if (token.Kind == TokenKind.Number)
            {
                return new NumberNode(token.Position, (negative ? -1 : 1) * ToNumber(token.Value));
            }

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
            return double.Parse(text, NumberStyles.Float, CultureInfo.InvariantCulture);
        }

        private bool IsOperator(string value)
        {
            return Current.Kind == TokenKind.Operator && Current.Value == value;
        }

        private Token Advance()
        {
            Token token = Current;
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
                throw Tokenizer.Failure(_formula, Current.Position);
            }

            return Advance();
        }
    }
}
