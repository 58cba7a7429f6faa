/*
 * Mutable value struct carrying a progress update: a title, short description and integer
 * progress.
 */
namespace PatchWizard.Data
{
    struct ProgressInfo
    {
        public string Title { get; set; }

        public string ShortDescription { get; set; }

        public int Progress { get; set; }
    }
}
