using System;

namespace Fenravio.BellaTro.DataModel
{
    /// <summary>
    /// General form for labeling rows and columns. CRUCIAL to make the distinction between
    /// Tuple LabelType: a pair of row and column label.
    /// Full LabelType: a single label that is unique for both row and column, mostly named TOTALL
    /// since it represents the total sum.
    /// </summary>
    public abstract class Label
    {
        public abstract string PrintLabel();
    }

    /// <summary>
    /// A tuple containing the name of the row and column of the index.
    /// </summary>
    public class LabelTuple : Label
    {
        public string rowName, columnName;

        /// <summary>
        /// The column name comes first here, which is the reverse of the field declaration order.
        /// </summary>
        public LabelTuple(string c, string r)
        {
            rowName = r;
            columnName = c;
        }

        public override string PrintLabel()
        {
            // Prints column then row, separated by a single space.
            return columnName + " " + rowName;
        }
    }

    /// <summary>
    /// A single label that is unique for both row and column, mostly named TOTALL
    /// since it represents the total sum.
    /// </summary>
    public class FullLabel : Label
    {
        /// <summary>
        /// Used alone for both row and column, for example for the total-sum label.
        /// </summary>
        public string totalName;

        public FullLabel(string s)
        {
            totalName = s;
        }

        public override string PrintLabel()
        {
            return totalName;
        }
    }
}
