// Stand-in for RazorEngine 3's reference resolving, written from Agility's callers
// (SystemRuntimeResolver): the assemblies that templates are compiled against.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace RazorEngine.Compilation
{
    /// <summary>What a template is compiled for; handed to reference resolvers.</summary>
    public class TypeContext
    {
        internal TypeContext()
        {
        }
    }
}

namespace RazorEngine.Compilation.ReferenceResolver
{
    using RazorEngine.Compilation;

    public class CompilerReference
    {
        private CompilerReference(Assembly assembly)
        {
            Assembly = assembly;
        }

        internal Assembly Assembly { get; }

        public static CompilerReference From(Assembly assembly)
        {
            return new CompilerReference(assembly);
        }
    }

    public interface IReferenceResolver
    {
        IEnumerable<CompilerReference> GetReferences(TypeContext context, IEnumerable<CompilerReference> includeAssemblies = null);
    }

    /// <summary>The assemblies loaded in the running program, with the ones asked for.</summary>
    public class UseCurrentAssembliesReferenceResolver : IReferenceResolver
    {
        public IEnumerable<CompilerReference> GetReferences(TypeContext context, IEnumerable<CompilerReference> includeAssemblies = null)
        {
            return AppDomain.CurrentDomain.GetAssemblies()
                .Where(a => !a.IsDynamic && !string.IsNullOrEmpty(a.Location))
                .Select(CompilerReference.From)
                .Concat(includeAssemblies ?? Enumerable.Empty<CompilerReference>());
        }
    }
}
