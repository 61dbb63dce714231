/*
 * Holds a value and raises Changed with the new value only when an assignment differs under the
 * default equality comparer. The parameterless constructor starts from default(T) without raising
 * Changed.
 */
using System;
using System.Collections.Generic;

namespace Utils
{
    public class ObservedValue<T>
    {
        private T _value;
        
        public event Action<T> Changed = delegate {  };
        
        public ObservedValue(T value)
        {
            _value = value;
        }
        
        public ObservedValue() { }
        
        public T Value
        {
            get { return _value; }
            set
            {
                if (EqualityComparer<T>.Default.Equals(_value, value)) return;
                _value = value;
                Changed(_value);
            }
        }
    }
}
