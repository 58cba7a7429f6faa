using System;

namespace AutomationMachine.Data
{
    /// <summary>
    /// Builds a name that does not collide with existing ones.
    /// </summary>
    public class Naming
    {
        /// <summary>
        /// Gets a unique name to be specified within a group of other identical implementation types.  
        /// </summary>
        /// <param name="name">Default name to be named, if already exists a number will be appended to the end.</param>
        /// <returns>If the defaultName exists, it will name (1)</returns>
        public static string GetAvailableName(string name, Func<string, bool> nameExistsAction)
        {
            // Suffix numbers start at 1, and the unchanged name is returned if it is already free.
            int CopyIndex = 1;

            //generate default name, for example: Common Files, Common Files (1), Common Files (2), Common Files (3) all the way to unlimited.
            while (nameExistsAction(name))
            {
                // A name ending in " (n-1)" has that suffix stripped before the next number is
                // added, e.g. "A" becomes "A (1)" and then "A (2)". The loop ends only when the
                // callback returns false.
                string NewName = string.Format("{0} ({1})", (name.EndsWith(string.Format(" ({0})", CopyIndex - 1)) ? name.Substring(0, name.LastIndexOf(string.Format(" ({0})", CopyIndex - 1))) : name), CopyIndex);
                name = NewName;
                CopyIndex++;
            }

            return name;
        }
    }
}
