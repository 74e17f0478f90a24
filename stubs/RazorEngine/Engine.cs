// Stand-in for RazorEngine 3's Engine, written from Agility's callers (Templates,
// BrowserViewModel, MultiCompentitonSummer): holds the service that renders the templates.
using RazorEngine.Templating;

namespace RazorEngine
{
    public static class Engine
    {
        public static IRazorEngineService Razor { get; set; }
    }
}
