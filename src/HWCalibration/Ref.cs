/*
 * Exposes a value through getter and setter delegates, so reading or writing Value acts directly
 * on the storage the delegates reach.
 */
using System;

namespace HWCalibration
{
    class Ref<T>
    {
        private readonly Func<T> getter;
        private readonly Action<T> setter;

        public Ref(Func<T> getter, Action<T> setter)
        {
            this.getter = getter;
            this.setter = setter;
        }

        public T Value { get { return getter(); } set { setter(value); } }
    }
}
