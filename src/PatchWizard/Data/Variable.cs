/*
 * Plain data holder for a variable: a Guid id plus its name, plugin name and environment name.
 */
using System;

namespace PatchWizard.Data
{
    class Variable
    {
        public Guid Id { get; set; }

        public string Name { get; set; }

        public string PluginName { get; set; }

        public string EnvironmentName { get; set; }
    }
}
