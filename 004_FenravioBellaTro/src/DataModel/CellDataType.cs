using System;
using System.Collections.Generic;
using System.Text;

namespace Fenravio.BellaTro.DataModel
{
    /// <summary>
    /// Wraps a .Net type and compares instances by broad category, so a cell holding an int equals
    /// one holding a double, since both map to Number.
    /// </summary>
    public class CellDataType
    {
        #region private fields
        ///<summary>
        ///The stored system type.
        ///</summary>
        private Type systemType;
        /// <summary>
        /// A dictionary used to provide a map to generic data types from .Net types
        /// </summary>
        private readonly Dictionary<Type, GenericDataType> _systemToGenericType =
            new Dictionary<Type, GenericDataType>()
                {
                    {typeof(DBNull), GenericDataType.Empty},
                    {typeof(byte), GenericDataType.Number},
                    {typeof(sbyte), GenericDataType.Number},
                    {typeof(short), GenericDataType.Number},
                    {typeof(ushort), GenericDataType.Number},
                    {typeof(long), GenericDataType.Number},
                    {typeof(ulong), GenericDataType.Number},
                    {typeof(uint), GenericDataType.Number},
                    {typeof(int), GenericDataType.Number},
                    {typeof(float), GenericDataType.Number},
                    {typeof(double), GenericDataType.Number},
                    {typeof(bool), GenericDataType.Boolean},
                    {typeof(char), GenericDataType.Text},
                    {typeof(StringBuilder), GenericDataType.Text},
                    {typeof(System.Decimal), GenericDataType.Number},
                    { typeof(System.DateTime), GenericDataType.Date},
                    { typeof(System.String), GenericDataType.Text},
                };
        #endregion

        #region public properties
        /// <summary>
        /// Returns .Net type of the content
        /// </summary>
        public Type SystemType
        {
            get { return this.systemType; }
            set { this.systemType = value; }
        }
        /// <summary>
        /// Returns the generic form of content data type
        /// </summary>
        public GenericDataType DataType
        {
            // Lookup is by exact type, so any type absent from the map, a subclass included,
            // throws KeyNotFoundException, and a null SystemType throws ArgumentNullException.
            get { return _systemToGenericType[this.SystemType]; }
        }
        #endregion

        /// <summary>
        /// No check is made here; an unmapped or null type only fails later, when DataType is read.
        /// </summary>
        public CellDataType(Type dataType)
        {
            this.SystemType = dataType;
        }

        #region overloaded operators
        /// <summary>
        /// Returns true if instances are the same. False otherwise.
        /// </summary>
        /// <param name="left"></param>
        /// <param name="right"></param>
        /// <returns></returns>
        public static bool operator ==(CellDataType left, CellDataType right)
        {
            //if both refer to the same instance (or both are null)
            if (ReferenceEquals(left, right))
                return true;

            // The casts to object keep this check from calling this operator again, which would
            // recurse without end.
            if ((object)left == null || (object)right == null)
                return false;

            //if data type of both instances are same
            return left.DataType == right.DataType;
        }
        /// <summary>
        /// Returns true if instances are different. False otherwise.
        /// </summary>
        /// <param name="left"></param>
        /// <param name="right"></param>
        /// <returns></returns>
        public static bool operator !=(CellDataType left, CellDataType right)
        {
            // Defined through == so the two operators can never disagree.
            return !(left == right);
        }
        #endregion
    }
}
