/*
 * Defines six comparison operators, each tagged with its symbol through a Description attribute,
 * four logical conjunctions and three time kinds.
 */
using System.ComponentModel;

namespace Ionic {
    internal enum ComparisonOperator {
        [Description(">")]
        GreaterThan = 0,
        [Description(">=")]
        GreaterThanOrEqualTo = 1,
        [Description("<")]
        LesserThan = 2,
        [Description("<=")]
        LesserThanOrEqualTo = 3,
        [Description("=")]
        EqualTo = 4,
        [Description("!=")]
        NotEqualTo = 5,
    }

    /// <summary>
    /// NONE is zero, so a default LogicalConjunction value means no conjunction.
    /// </summary>
    internal enum LogicalConjunction {
        NONE = 0,
        AND = 1,
        OR = 2,
        XOR = 3,
    }

    internal enum WhichTime {
        atime = 0,
        mtime = 1,
        ctime = 2,
    }
}
