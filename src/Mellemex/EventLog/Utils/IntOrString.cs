/*
 * Wraps either an int or a string so event key and data values can mix both types. Implicit
 * conversions let callers pass plain literals.
 */
using System;

namespace Mellemex.EventLog.Utils {
    public struct IntOrString {

        private readonly int?  _intValue;
        private readonly string _stringValue;


        public IntOrString(int value)
        {
            _intValue = value;
            _stringValue = null;
        }


        public IntOrString(string value)
        {
            _intValue     = null;
            _stringValue = value;
        }


        public static implicit operator IntOrString(string value)
        {
            return new IntOrString(value);
        }


        public static implicit operator IntOrString(int value)
        {
            return new IntOrString(value);
        }


        /// <summary>
        /// Returns the boxed int, the string, or null for a default-constructed struct or a null
        /// string.
        /// </summary>
        public object Value
        {
            get {
                // The constructors set at most one field, so both being set cannot occur.
                if (_intValue != null && _stringValue != null) {
                    throw new Exception("This should never happen");
                }

                if (_intValue != null) {
                    return _intValue;
                }

                if (_stringValue != null) {
                    return _stringValue;
                }

                return null;
            }
        }
    }
}
