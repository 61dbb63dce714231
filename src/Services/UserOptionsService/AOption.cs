/*
 * Base for a persisted option: assigning Value stores the value, applies it through the subclass,
 * then saves it. Init loads the stored value or falls back to Default, and assigns it through the
 * same setter, so the value is applied and written back. Until Init runs, Value is default(T) and
 * nothing has been applied.
 */
namespace Services.UserOptionsService
{
    public abstract class AOption<T>
    {
        private T _value;
        public T Value
        {
            get => _value;
            set
            {
                _value = value;
                Apply(_value);
                Save(_value);
            }
        }

        protected abstract void Apply(T value);
        protected abstract bool TryLoad(out T value);
        protected abstract void Save(T value);
        protected abstract T Default { get; }

        /// <summary>
        /// Needed after a reference-type value has been changed in place, since that change
        /// bypasses the Value setter.
        /// </summary>
        public void Save()
        {
            Save(_value);
        }

        public void Init()
        {
            Value = TryLoad(out var value) ? value : Default;
        }
    }
}
