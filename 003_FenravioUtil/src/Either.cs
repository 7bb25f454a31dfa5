/*
 * Tagged union that stores one value as object, with IsLeft set by whichever constructor ran. Left
 * and Right cast the stored value back and throw InvalidOperationException when asked for the side
 * not held. IsRight is simply the negation of IsLeft.
 */
using System;

namespace Fenravio.Util
{
    // holds either a value of type TA (left) or a value of type TB (right)
    public class Either<TA, TB>
    {
        private object storedValue;
        public object Value
        {
            get
            {
                return storedValue;
            }
            private set
            {
                storedValue = value;
            }
        }

        public TA Left
        {
            get
            {
                if (IsLeft == false) throw new InvalidOperationException();
                return (TA)Value;
            }
        }

        public TB Right
        {
            get
            {
                if (IsLeft) throw new InvalidOperationException();
                return (TB)Value;
            }
        }

        private bool isLeft;
        public bool IsLeft
        {
            get
            {
                return isLeft;
            }
            private set
            {
                isLeft = value;
            }
        }

        /// <summary>
        /// Returns whether I'm a Right child
        /// </summary>
        public bool IsRight => !IsLeft;


        /// <summary>
        /// Overload resolution picks the constructor by the argument's type, and that choice alone
        /// decides the side.
        /// </summary>
        public Either(TA val)
        {
            IsLeft = true;
            Value = val;
        }

        public Either(TB val)
        {
            IsLeft = false;
            Value = val;
        }
    }
}
