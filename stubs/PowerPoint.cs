// Stand-in for PowerPoint's interop types: whoever plays PowerPoint (the example, the tests)
// opens a presentation by setting ActivePresentation. No office program is behind it.
namespace Microsoft.Office.Interop.PowerPoint
{
    public class Application
    {
        // null while no presentation is open
        public Presentation ActivePresentation { get; set; }
    }

    public class Presentation
    {
        // the presentation file's full path
        public string FullName { get; set; }
    }
}
