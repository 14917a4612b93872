using System.Collections.Generic;
using System.Management;

/// <summary>
/// Runs WMI queries against a shared management scope.
/// </summary>
internal static class WmiHelper
{
    private static ManagementScope scope;

    /// <summary>
    /// The scope connects once here. A connection failure surfaces as TypeInitializationException
    /// on first use and again on every later use.
    /// </summary>
    static WmiHelper()
    {
        scope = new ManagementScope(StringTable.Lookup(1231865744));
        scope.Connect();
    }

    /// <summary>
    /// Returns the first object matching the query, or null.
    /// </summary>
    public static ManagementObject FindFirst(string query)
    {
        SelectQuery selectQuery = new SelectQuery(query);
        ManagementObjectSearcher searcher = new ManagementObjectSearcher(scope, selectQuery);
        using (ManagementObjectCollection results = searcher.Get())
        {
            // Reading Count runs the query. An empty result falls through to null.
            if (results.Count >= 1)
            {
                foreach (ManagementObject item in results)
                {
                    return item;
                }
            }
        }

        return null;
    }

    /// <summary>
    /// Returns all objects matching the query.
    /// </summary>
    internal static List<ManagementObject> QueryAll(string query)
    {
        // References are gathered into a list before the result collection is disposed.
        SelectQuery selectQuery = new SelectQuery(query);
        ManagementObjectSearcher searcher = new ManagementObjectSearcher(scope, selectQuery);
        List<ManagementObject> found = new List<ManagementObject>();
        using (ManagementObjectCollection results = searcher.Get())
        {
            foreach (ManagementObject item in results)
            {
                found.Add(item);
            }
        }

        return found;
    }
}
