/*
 * Compiles the Razor report templates once and hands out the keys they are cached under. Each
 * template is an expression that points at a resource property: the property name is the key and
 * its value is the template text. The first key request compiles the whole set under a lock.
 */
using System;
using System.Linq.Expressions;
using Agility.Properties;
using RazorEngine;
using RazorEngine.Configuration;
using RazorEngine.Templating;

namespace Agility.Utility
{
    public static class Templates
    {
        #region Fields

        /// <summary>
        /// Set only after every template compiles; if one fails, it stays false and the next key
        /// request compiles the whole set again.
        /// </summary>
        private static bool _cached = false;

        private static readonly System.Collections.Generic.List<Expression<Func<string>>> _templates = new System.Collections.Generic.List<Expression<Func<string>>>
        {
            () => Resources.participant_list_template,
            () => Resources.results_template,
            () => Resources.squad_results_template,
            () => Resources.squad_start_list_template,
            () => Resources.squad_sums_template,
            () => Resources.squad_writing_list_template,
            () => Resources.start_list_template,
            () => Resources.base_layout,
            () => Resources.sums_template,
            () => Resources.writing_list_template,
            () => Resources.statistics_template
        };

        private static readonly object _templateLock = new object();

        #endregion

        #region Constructors

        static Templates()
        {
            // Runs before any compile or key lookup, so every template goes through this engine
            // configuration.
            Engine.Razor = RazorEngineService.Create(new TemplateServiceConfiguration
            {
                ReferenceResolver = new SystemRuntimeResolver(),
                DisableTempFileLocking = true,
                CachingProvider = new DefaultCachingProvider(t => System.IO.Directory.Delete(t, true))
            });
        }

        #endregion

        #region Methods

        public static void CacheTemplates()
        {
            // Monitor locks are reentrant, so GetTemplateKey can call this while it already holds
            // the lock.
            lock (_templateLock)
            {
                foreach (var template in _templates)
                {
                    var key = GetTemplateKeyInternal(template);
                    var razor = template.Compile().Invoke();
                    Engine.Razor.Compile(razor, key);
                }

                _cached = true;
            }
        }

        public static string GetTemplateKey(this Expression<Func<string>> expr)
        {
            lock (_templateLock)
            {
                if (!_cached)
                    CacheTemplates();

                // Example: () => Resources.results_template gives "results_template", the same key
                // it was compiled under.
                return GetTemplateKeyInternal(expr);
            }
        }

        #endregion

        #region Private Methods

        private static string GetTemplateKeyInternal(Expression<Func<string>> expr)
        {
            return expr.GetPropertyName();
        }

        #endregion
    }
}
