using System.Collections.Generic;

namespace Melvanex.Domain.Specifications
{
    /// <summary>
    /// Conditions on an entity's columns, joined by AND, that the data access layer renders as a
    /// parameterised WHERE clause. Column names are the entity's property names.
    /// </summary>
    public class Specification
    {
        private readonly List<Criterion> _criteria = new List<Criterion>();

        public IReadOnlyList<Criterion> Criteria => _criteria;

        /// <summary>
        /// A specification that every row satisfies.
        /// </summary>
        public static Specification All()
        {
            return new Specification();
        }

        public static Specification Where(string column, object value)
        {
            return new Specification().And(column, CriterionOperator.Equal, value);
        }

        public static Specification Where(string column, CriterionOperator op, object value)
        {
            return new Specification().And(column, op, value);
        }

        public Specification And(string column, object value)
        {
            return And(column, CriterionOperator.Equal, value);
        }

        public Specification And(string column, CriterionOperator op, object value)
        {
            _criteria.Add(new Criterion(column, op, value));
            return this;
        }

        /// <summary>
        /// Adds the condition only when the value is given; a null broker id means "any broker".
        /// </summary>
        public Specification AndIfValue(string column, object value)
        {
            return value == null ? this : And(column, CriterionOperator.Equal, value);
        }
    }

    /// <summary>
    /// One condition: column, comparison and value.
    /// </summary>
    public class Criterion
    {
        public Criterion(string column, CriterionOperator op, object value)
        {
            Column = column;
            Operator = op;
            Value = value;
        }

        public string Column { get; }
        public CriterionOperator Operator { get; }
        public object Value { get; }
    }

    /// <summary>
    /// Comparisons a criterion makes. In takes an array; IsNull ignores the value; Like compares
    /// case-insensitively with % wildcards.
    /// </summary>
    public enum CriterionOperator
    {
        Equal,
        NotEqual,
        In,
        IsNull,
        Like
    }

    /// <summary>
    /// An ORDER BY on one column of an entity; Descending sets the sort direction.
    /// </summary>
    public class Ordering
    {
        public Ordering(string column, bool descending = false)
        {
            Column = column;
            Descending = descending;
        }

        public string Column { get; }
        public bool Descending { get; }
    }
}
