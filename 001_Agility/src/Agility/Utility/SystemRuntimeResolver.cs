/*
 * Gives RazorEngine's template compiler the assemblies of the current domain plus System.Runtime.
 * It appends that reference to whatever the caller includes and hands the set to the stock
 * resolver.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using RazorEngine.Compilation;
using RazorEngine.Compilation.ReferenceResolver;

namespace Agility.Utility
{
    internal class SystemRuntimeResolver : IReferenceResolver
    {
        #region Fields

        private static readonly IReferenceResolver _resolver = new UseCurrentAssembliesReferenceResolver();

        /// <summary>
        /// Loaded by full name once, when the class is first used; if the load fails, the type
        /// initializer throws.
        /// </summary>
        private static readonly Assembly _systemRuntime = Assembly.Load("System.Runtime, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a");

        #endregion

        #region Methods

        public IEnumerable<CompilerReference> GetReferences(TypeContext context, IEnumerable<CompilerReference> includeAssemblies = null)
        {
            return _resolver.GetReferences(context, (includeAssemblies != null
                    ? (includeAssemblies.Concat(new[] { CompilerReference.From(_systemRuntime) }))
                    : (new[] { CompilerReference.From(_systemRuntime) })));
        }

        #endregion
    }
}
