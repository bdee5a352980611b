using Nest.Core.Domain;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Nest.Core.Components
{
    public class ContainerOf<T> : NestObject
    {
        public List<T> Entities { get; } = new List<T>();

        /// <summary>
        /// Applies all filters on the target to check if it can be placed in the container
        /// </summary>
        public List<Func<Context, T, bool>> Filters { get; } = new List<Func<Context, T, bool>>();

        public bool CanPlace(Context context, T e)
        {
            // Any negative Capacity means unlimited; a Capacity of 0 rejects every entity. Full is
            // checked before the filters run.
            if (Capacity > -1 && Capacity <= Entities.Count) return false;
            // Filters run in order and stop at the first one returning false. With no filters,
            // only the capacity check applies.
            if (Filters.Count > 0 && !Filters.All(f => f.Invoke(context, e))) return false;
            return true;
        }

        public void Place(Context context, T e)
        {
            // Place throws rather than returning false, so callers that may fail should call
            // CanPlace first.
            if(!CanPlace(context, e)) throw new InvalidOperationException("Cannot place target in container. Either container is full or the target did not pass the Filters.");
            Entities.Add(e);
        }

        public void Remove(T e)
        {
            Entities.Remove(e);
        }

        public void Clear()
        {
            Entities.Clear();
        }

        /// <summary>
        /// The number of entities of type T in the container
        /// </summary>
        public int Count => Entities.Count;

        /// <summary>
        /// Capacity of the container
        /// </summary>
        public int Capacity { get; set; }

        /// <summary>
        /// Defaults to unlimited capacity and no filters. A null or empty filter list adds nothing.
        /// </summary>
        public ContainerOf(int capacity = -1, List<Func<Context,T, bool>> filters = null) : base()
        {
            if (filters != null && filters.Count > 0)
            {
                Filters.AddRange(filters);
            }
            Capacity = capacity;
        }
    }
}
