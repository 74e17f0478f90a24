// Stand-in for RazorEngine 3's template service, written from Agility's callers (Templates,
// BrowserViewModel, MultiCompentitonSummer). RazorLight compiles and renders: templates are kept
// by key in a RazorLight project, so a template's Layout = "base_layout" finds the template
// compiled under that key.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Microsoft.CodeAnalysis;
using RazorEngine.Compilation;
using RazorEngine.Configuration;
using RazorLight;
using RazorLight.Caching;
using RazorLight.Razor;

namespace RazorEngine.Templating
{
    public interface IRazorEngineService
    {
        /// <summary>Compiles the template source and keeps it under the key, replacing any before.</summary>
        void Compile(string templateSource, string key);

        /// <summary>Renders the template kept under the key with the model (of its own type).</summary>
        string Run(string key, Type modelType, object model);
    }

    /// <summary>
    /// Keeps the compiled templates. RazorLight compiles in memory, so it makes no temporary
    /// folders to hand to the cleanup action, which is not called.
    /// </summary>
    public class DefaultCachingProvider
    {
        public DefaultCachingProvider(Action<string> registerForCleanup)
        {
        }

        internal MemoryCachingProvider Cache { get; } = new MemoryCachingProvider();
    }

    public class RazorEngineService : IRazorEngineService
    {
        private readonly KeyedProject _project = new KeyedProject();
        private readonly MemoryCachingProvider _cache;
        private readonly IRazorLightEngine _engine;

        private RazorEngineService(TemplateServiceConfiguration configuration)
        {
            _cache = (configuration.CachingProvider ?? new DefaultCachingProvider(_ => { })).Cache;
            var builder = new RazorLightEngineBuilder()
                .UseProject(_project)
                .UseCachingProvider(_cache);
            if (configuration.ReferenceResolver != null)
            {
                var known = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                var references = configuration.ReferenceResolver.GetReferences(new TypeContext())
                    .Select(r => r.Assembly)
                    .Where(a => !a.IsDynamic && !string.IsNullOrEmpty(a.Location) && known.Add(a.Location))
                    .Select(a => (MetadataReference)MetadataReference.CreateFromFile(a.Location))
                    .ToArray();
                builder.AddMetadataReferences(references);
            }
            _engine = builder.Build();
        }

        public static IRazorEngineService Create(TemplateServiceConfiguration configuration)
        {
            return new RazorEngineService(configuration);
        }

        public void Compile(string templateSource, string key)
        {
            _project.Templates[key] = templateSource;
            _cache.Remove(key);
            Wait(() => _engine.CompileTemplateAsync(key));
        }

        public string Run(string key, Type modelType, object model)
        {
            if (!_project.Templates.ContainsKey(key))
            {
                throw new InvalidOperationException($"No template is compiled under the key '{key}'.");
            }
            return Wait(async () =>
            {
                var page = await _engine.CompileTemplateAsync(key);
                return await _engine.RenderTemplateAsync(page, model);
            });
        }

        /// <summary>Runs the work off the caller's synchronization context, so a UI thread can wait for it.</summary>
        private static T Wait<T>(Func<Task<T>> work)
        {
            return Task.Run(work).GetAwaiter().GetResult();
        }

        /// <summary>The template sources by key, for RazorLight to compile.</summary>
        private class KeyedProject : RazorLightProject
        {
            public ConcurrentDictionary<string, string> Templates { get; } = new ConcurrentDictionary<string, string>();

            public override Task<RazorLightProjectItem> GetItemAsync(string templateKey)
            {
                Templates.TryGetValue(templateKey, out var source);
                return Task.FromResult<RazorLightProjectItem>(new KeyedItem(templateKey, source));
            }

            public override Task<IEnumerable<RazorLightProjectItem>> GetImportsAsync(string templateKey)
            {
                return Task.FromResult(Enumerable.Empty<RazorLightProjectItem>());
            }
        }

        private class KeyedItem : RazorLightProjectItem
        {
            private readonly string _source;

            public KeyedItem(string key, string source)
            {
                Key = key;
                _source = source;
            }

            public override string Key { get; }

            public override bool Exists => _source != null;

            public override Stream Read()
            {
                return new MemoryStream(Encoding.UTF8.GetBytes(_source));
            }
        }
    }
}
