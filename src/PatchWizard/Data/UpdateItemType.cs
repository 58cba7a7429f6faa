namespace PatchWizard.Data
{
    /// <summary>
    /// What an update item is. The order matters: items sort by it, and the stages of a tenant
    /// rank Development &lt; Test &lt; Acceptance &lt; Production.
    /// </summary>
    enum UpdateItemType
    {
        EnvironmentManager,
        Web,
        Template,
        Development,
        Test,
        Acceptance,
        Production
    }
}
