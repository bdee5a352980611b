using System;
using System.Collections.Generic;
using System.Linq;

namespace Nest.Core.Domain.Data
{
    public partial class ModVar<T>
    {
        /// <summary>
        /// OriginalValue run through the modifiers in ascending Priority, ties in the order they
        /// were added. Setting a value equal to the current one changes nothing; any other value
        /// becomes the original value and the listeners hear it.
        /// </summary>
        public T Value
        {
            get
            {
                object value = OriginalValue;
                foreach (var modifier in Modifiers.OrderBy(m => m.Priority))
                {
                    value = modifier.Evaluate(value);
                }

                if (unsigned && (value is int || value is float || value is double) && Convert.ToDouble(value) < 0)
                {
                    value = Convert.ChangeType(0, value.GetType());
                }

                return (T) value;
            }
            set
            {
                if (Equals(value)) return;
                OriginalValue = value;
                TriggerUpdate();
            }
        }

        /// <summary>
        /// True when Value and other are both null, or when Value equals other.
        /// </summary>
        public bool Equals(T other) => EqualityComparer<T>.Default.Equals(Value, other);
    }
}
