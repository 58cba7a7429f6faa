using System;

namespace PatchWizard.Data
{
    /// <summary>
    /// An environment or template on the central share, kept in the folder named by its Id.
    /// </summary>
    class Environment
    {
        public Guid Id { get; set; }

        public string Name { get; set; }

        public UpdateItemType Type { get; set; }

        public Version Version { get; set; }

        /// <summary>
        /// The tenant, or null when the environment belongs to none.
        /// </summary>
        public Dtap Dtap { get; set; }
    }
}
