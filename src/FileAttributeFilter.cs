/*
 * Filters files or entries by attribute flags parsed from a string of letters. ParseAttributes
 * builds the required flag set. MatchesAttributes checks that the actual attributes contain every
 * required flag and inverts the answer for any comparison other than EqualTo. ToString renders the
 * operator and the flags back as text.
 */
using System;
using System.IO;
using System.Text;
using Ionic;

internal sealed class FileAttributeFilter : FilterBase
{
    /// <summary>
    /// Holds the required flags. It starts as Normal after parsing, and that bit is never tested by
    /// the matching or formatting code.
    /// </summary>
    private FileAttributes attributes;

    internal ComparisonOperator comparison;

    public FileAttributeFilter()
    {
    }

    /// <summary>
    /// Appends one looked-up string per set flag in a fixed order (hidden, system, read-only,
    /// archive, reparse point, not-content-indexed), whatever order the letters were parsed in.
    /// </summary>
    internal string FormatAttributeFlags()
    {
        string result = string.Empty;
        if ((attributes & FileAttributes.Hidden) != 0)
        {
            result += StringTable.Lookup(1231827528);
        }
        if ((attributes & FileAttributes.System) != 0)
        {
            result += StringTable.Lookup(1231827632);
        }
        if ((attributes & FileAttributes.ReadOnly) != 0)
        {
            result += StringTable.Lookup(1231827640);
        }
        if ((attributes & FileAttributes.Archive) != 0)
        {
            result += StringTable.Lookup(1231827616);
        }
        if ((attributes & FileAttributes.ReparsePoint) != 0)
        {
            result += StringTable.Lookup(1231827624);
        }
        if ((attributes & FileAttributes.NotContentIndexed) != 0)
        {
            result += StringTable.Lookup(1231827600);
        }
        return result;
    }

    internal void ParseAttributes(string text)
    {
        attributes = FileAttributes.Normal;
        string upper = text.ToUpper();
        for (int index = 0; index < upper.Length; index++)
        {
            char flag = upper[index];
            switch (flag)
            {
                case 'H':
                    if ((attributes & FileAttributes.Hidden) != 0)
                    {
                        throw new ArgumentException(string.Format(StringTable.Lookup(1231827608), flag), StringTable.Lookup(1231827711));
                    }
                    attributes |= FileAttributes.Hidden;
                    break;
                case 'R':
                    if ((attributes & FileAttributes.ReadOnly) != 0)
                    {
                        throw new ArgumentException(string.Format(StringTable.Lookup(1231827608), flag), StringTable.Lookup(1231827682));
                    }
                    attributes |= FileAttributes.ReadOnly;
                    break;
                case 'S':
                    if ((attributes & FileAttributes.System) != 0)
                    {
                        throw new ArgumentException(string.Format(StringTable.Lookup(1231827608), flag), StringTable.Lookup(1231827689));
                    }
                    attributes |= FileAttributes.System;
                    break;
                case 'A':
                    if ((attributes & FileAttributes.Archive) != 0)
                    {
                        throw new ArgumentException(string.Format(StringTable.Lookup(1231827608), flag), StringTable.Lookup(1231827676));
                    }
                    attributes |= FileAttributes.Archive;
                    break;
                case 'I':
                    if ((attributes & FileAttributes.NotContentIndexed) != 0)
                    {
                        throw new ArgumentException(string.Format(StringTable.Lookup(1231827608), flag), StringTable.Lookup(1231827651));
                    }
                    attributes |= FileAttributes.NotContentIndexed;
                    break;
                case 'L':
                    if ((attributes & FileAttributes.ReparsePoint) != 0)
                    {
                        throw new ArgumentException(string.Format(StringTable.Lookup(1231827608), flag), StringTable.Lookup(1231827766));
                    }
                    attributes |= FileAttributes.ReparsePoint;
                    break;
                default:
                    throw new ArgumentException(text);
            }
        }
    }

    public override string ToString()
    {
        StringBuilder builder = new StringBuilder(StringTable.Lookup(1231827773));
        builder.Append(EnumHelper.dwo(comparison)).Append(' ').Append(FormatAttributeFlags());
        return builder.ToString();
    }

    /// <summary>
    /// A flag that is not required always passes; a required one passes only if actual has it too.
    /// For example, required Hidden|ReadOnly passes against Hidden|ReadOnly|Archive but fails on
    /// ReadOnly against Hidden alone.
    /// </summary>
    private bool IsSatisfied(FileAttributes actual, FileAttributes flag)
    {
        bool result = false;
        if ((attributes & flag) == flag)
        {
            result = (actual & flag) == flag;
        }
        else
        {
            result = true;
        }
        return result;
    }

    internal override bool Matches(string path)
    {
        // Directories skip the attribute check: they never match under EqualTo and always match
        // under any other operator.
        if (Directory.Exists(path))
        {
            return comparison != ComparisonOperator.EqualTo;
        }
        FileAttributes actual = File.GetAttributes(path);
        return MatchesAttributes(actual);
    }

    /// <summary>
    /// Each check runs only while all earlier ones passed, so the result is true exactly when
    /// actual holds every required flag, before the inversion below.
    /// </summary>
    private bool MatchesAttributes(FileAttributes actual)
    {
        bool result = IsSatisfied(actual, FileAttributes.Hidden);
        if (result)
        {
            result = IsSatisfied(actual, FileAttributes.System);
        }
        if (result)
        {
            result = IsSatisfied(actual, FileAttributes.ReadOnly);
        }
        if (result)
        {
            result = IsSatisfied(actual, FileAttributes.Archive);
        }
        if (result)
        {
            result = IsSatisfied(actual, FileAttributes.NotContentIndexed);
        }
        if (result)
        {
            result = IsSatisfied(actual, FileAttributes.ReparsePoint);
        }
        // Any operator other than EqualTo turns the test into "lacks at least one required flag".
        if (comparison != ComparisonOperator.EqualTo)
        {
            result = !result;
        }
        return result;
    }

    /// <summary>
    /// Applies the same test to the attributes returned by entry.fdn() instead of the file system.
    /// </summary>
    internal override bool Matches(EntryAttributes entry)
    {
        FileAttributes actual = entry.fdn();
        return MatchesAttributes(actual);
    }
}
