/*
 * Identifies a permission by a Guid. Equality and hashing use only the Id plus an exact
 * runtime-type check, so separately built instances with equal Guids match in a HashSet, while a
 * derived type with the same Id does not.
 */
using System;

namespace Melvanex.Application.Security {
    public class Activity 
    {
        public Guid Id { get; }

        public Activity(Guid id)
        {
            Id = id;
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }
            if (ReferenceEquals(this, obj))
            {
                return true;
            }
            if (obj.GetType() != GetType())
            {
                return false;
            }
            return Equals((Activity)obj);
        }

        public override int GetHashCode()
        {
            return Id.GetHashCode();
        }

        protected bool Equals(Activity other)
        {
            return Id.Equals(other.Id);
        }
    }
}
