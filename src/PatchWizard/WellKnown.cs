/*
 * Holds fixed Guids the patch relies on: the Active Directory plugin's id and, nested inside it,
 * the id of that plugin's service account variable.
 */
using System;

namespace AM.Data.WellKnown
{
    /// <summary>
    /// Fixed ids the patch relies on.
    /// </summary>
    static class WellKnown
    {
        public static class Plugins
        {
            public static class ActiveDirectory
            {
                public static readonly Guid Id = new Guid("8c0705eb-2bf2-48a2-a043-429f1f98663b");

                public static class ServiceAccountVariable
                {
                    public static readonly Guid Id = new Guid("284cccdb-b428-4a59-a1d2-69d86d0fbf8e");
                }
            }
        }
    }
}
