using System;

namespace AutomationMachine.Data
{
    public static class GuidUtilities
    {
        /// <summary>
        /// Tries to parse out the GUID and if fails, returns an empty guid.
        /// </summary>
        /// <param name="idString"></param>
        /// <returns></returns>
        public static Guid ParseGuid(this string idString)
        {
            Guid guid;
            // Null or malformed input gives Guid.Empty, so callers cannot tell it apart from a
            // real empty GUID.
            if (!Guid.TryParse(idString, out guid))
                guid = Guid.Empty;
            return guid;
        }
    }
}
