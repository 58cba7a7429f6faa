// Stand-in for the Web Portal program (AM.Web.exe). The patch carries it only for its file
// version, which WebPortalVersionResolver reads from the share; it does nothing when run.
namespace AM.Web
{
    static class Program
    {
        static void Main()
        {
        }
    }
}
