using System.Collections.Generic;
using System.Linq;

namespace Fenravio.Parsing
{
    /// <summary>
    /// A node of the parse tree.
    /// </summary>
    internal abstract class Node
    {
        protected Node(int position)
        {
            Position = position;
        }

        /// <summary>Where the node's token starts in the formula (for an operator: the operator).</summary>
        public int Position { get; }

        /// <summary>The nodes directly below this one.</summary>
        public virtual IEnumerable<Node> Children
        {
            get { return Enumerable.Empty<Node>(); }
        }

        /// <summary>This node and all below it, in prefix order.</summary>
        public IEnumerable<Node> Descendants()
        {
            yield return this;
            foreach (Node node in Children.SelectMany(child => child.Descendants()))
            {
                yield return node;
            }
        }
    }

    /// <summary>
    /// A number literal.
    /// </summary>
    internal sealed class NumberNode : Node
    {
        public NumberNode(int position, double value) : base(position)
        {
            Value = value;
        }

        public double Value { get; }
    }

    /// <summary>
    /// The kinds of constants other than numbers.
    /// </summary>
    internal enum ConstantKind
    {
        Text,
        Logical,
        Error,
        Missing
    }

    /// <summary>
    /// A string, TRUE or FALSE, an error literal or an empty function argument.
    /// </summary>
    internal sealed class ConstantNode : Node
    {
        public ConstantNode(int position, ConstantKind kind, string value) : base(position)
        {
            Kind = kind;
            Value = value;
        }

        public ConstantKind Kind { get; }

        public string Value { get; }
    }

    /// <summary>
    /// Parts that are grouped without an operation, so they add no function and no depth: an
    /// array constant such as {1,2;3,4}, or references joined by an intersection (" "), a union
    /// (",") or a range (":") that is not one address.
    /// </summary>
    internal sealed class PartsNode : Node
    {
        public PartsNode(int position, List<Node> items) : base(position)
        {
            Items = items;
        }

        public List<Node> Items { get; }

        public override IEnumerable<Node> Children
        {
            get { return Items; }
        }
    }

    /// <summary>
    /// A reference or a defined name; a table reference, which names no cells, holds null.
    /// </summary>
    internal sealed class ReferenceNode : Node
    {
        public ReferenceNode(int position, ParserReference reference) : base(position)
        {
            Reference = reference;
        }

        public ParserReference Reference { get; }
    }

    /// <summary>
    /// A function call, or a unary or binary operator, applied to its operands.
    /// </summary>
    internal sealed class OperationNode : Node
    {
        public OperationNode(int position, string operation, bool isFunction, List<Node> operands, string text = null) : base(position)
        {
            Operation = operation;
            IsFunction = isFunction;
            Operands = operands;
            Text = text;
        }

        /// <summary>The function name in upper case, or the operator.</summary>
        public string Operation { get; }

        public bool IsFunction { get; }

        public List<Node> Operands { get; }

        /// <summary>For a function: the call as written, from its name to its ")".</summary>
        public string Text { get; }

        public override IEnumerable<Node> Children
        {
            get { return Operands; }
        }
    }
}
