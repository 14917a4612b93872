/*
 * Combines two filters with AND, OR or XOR and evaluates them against a file name or against entry
 * attributes. For AND and OR the right side is skipped when the left result already decides the
 * outcome. The conjunction is kept in step with whether a right side exists.
 */
using System;
using System.Text;

internal sealed class CompoundCriterion : FilterBase
{
    internal Ionic.LogicalConjunction conjunction;
    internal FilterBase left;
    private FilterBase right;

    public CompoundCriterion()
    {
    }

    internal FilterBase GetRight()
    {
        return right;
    }

    /// <summary>
    /// Clearing the right side resets the conjunction to NONE. Setting one upgrades NONE to AND but
    /// leaves an already chosen OR or XOR untouched.
    /// </summary>
    internal void SetRight(FilterBase value)
    {
        right = value;
        if (value == null)
        {
            conjunction = Ionic.LogicalConjunction.NONE;
            return;
        }
        if (conjunction == Ionic.LogicalConjunction.NONE)
        {
            conjunction = Ionic.LogicalConjunction.AND;
        }
    }

    internal override bool Evaluate(string filename)
    {
        bool result = left.Evaluate(filename);
        switch (conjunction)
        {
            case Ionic.LogicalConjunction.AND:
                if (result)
                {
                    result = GetRight().Evaluate(filename);
                }
                break;
            case Ionic.LogicalConjunction.OR:
                if (!result)
                {
                    result = GetRight().Evaluate(filename);
                }
                break;
            // XOR always needs both results, so the right side is evaluated unconditionally.
            case Ionic.LogicalConjunction.XOR:
                result ^= GetRight().Evaluate(filename);
                break;
            // NONE, or any other value, is rejected here, unlike in the EntryAttributes overload.
            default:
                throw new ArgumentException(StringTable.Lookup(1231826621));
        }
        return result;
    }

    public override string ToString()
    {
        StringBuilder sb = new StringBuilder();
        // Renders as "(left CONJ right)", substituting a looked-up placeholder string for a
        // missing side.
        sb.Append('(').Append(left != null ? left.ToString() : StringTable.Lookup(1231826603)).Append(' ').Append(conjunction.ToString()).Append(' ').Append(GetRight() != null ? GetRight().ToString() : StringTable.Lookup(1231826603)).Append(')');
        return sb.ToString();
    }

    internal override bool Evaluate(EntryAttributes entry)
    {
        // With no matching conjunction, such as NONE, this overload returns the left result
        // unchanged instead of throwing.
        bool result = left.Evaluate(entry);
        switch (conjunction)
        {
            case Ionic.LogicalConjunction.AND:
                if (result)
                {
                    result = GetRight().Evaluate(entry);
                }
                break;
            case Ionic.LogicalConjunction.OR:
                if (!result)
                {
                    result = GetRight().Evaluate(entry);
                }
                break;
            case Ionic.LogicalConjunction.XOR:
                result ^= GetRight().Evaluate(entry);
                break;
        }
        return result;
    }
}
