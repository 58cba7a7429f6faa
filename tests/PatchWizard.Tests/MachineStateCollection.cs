using Xunit;

namespace PatchWizard.Tests
{
    /// <summary>
    /// Tests that set the registry, an environment variable or show a form share this collection,
    /// so they never run in parallel with each other.
    /// </summary>
    [CollectionDefinition(Name, DisableParallelization = true)]
    public class MachineStateCollection
    {
        public const string Name = "Machine state";
    }
}
