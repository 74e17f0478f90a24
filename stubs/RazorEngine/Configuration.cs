// Stand-in for RazorEngine 3's TemplateServiceConfiguration, written from Agility's callers
// (Templates).
using RazorEngine.Compilation.ReferenceResolver;
using RazorEngine.Templating;

namespace RazorEngine.Configuration
{
    public class TemplateServiceConfiguration
    {
        /// <summary>Gives the assemblies that templates are compiled against.</summary>
        public IReferenceResolver ReferenceResolver { get; set; }

        /// <summary>
        /// Kept for the callers: RazorLight compiles in memory, so there are no temporary files
        /// to lock.
        /// </summary>
        public bool DisableTempFileLocking { get; set; }

        /// <summary>Holds the compiled templates by key.</summary>
        public DefaultCachingProvider CachingProvider { get; set; }
    }
}
