using System;

namespace PatchWizard.Data
{
    /// <summary>
    /// A tenant: the environments of its development, test, acceptance and production stages.
    /// </summary>
    class Dtap
    {
        public Guid Id { get; set; }

        public string Name { get; set; }

        public override string ToString()
        {
            return Name;
        }
    }
}
