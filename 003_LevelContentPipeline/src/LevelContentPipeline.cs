/*
 * Reads a .lvl file as text and passes it to LevelProcessor, which builds a PipeLevel with
 * LevelParser; LevelWriter then serializes that level for the runtime.
 */
namespace LevelContentPipeline {

    /// <summary>
    /// This class imports a file from disk and returns a string.
    /// </summary>
    [Microsoft.Xna.Framework.Content.Pipeline.ContentImporter(".lvl", DisplayName = "Level Importer", DefaultProcessor = "LevelProcessor")]
    public class LevelImporter : Microsoft.Xna.Framework.Content.Pipeline.ContentImporter<string> {
        public override string Import(string filename, Microsoft.Xna.Framework.Content.Pipeline.ContentImporterContext context) {

            return System.IO.File.ReadAllText(filename);
        }
    }

    [Microsoft.Xna.Framework.Content.Pipeline.ContentProcessor(DisplayName = "Level Processor")]
    public class LevelProcessor : Microsoft.Xna.Framework.Content.Pipeline.ContentProcessor<string, PipeLevel> {
        public override PipeLevel Process(string input, Microsoft.Xna.Framework.Content.Pipeline.ContentProcessorContext context) {
            // Parse errors, such as non-numeric values, surface as exceptions from Convert inside
            // ParseLevel.
            return LevelParser.ParseLevel(input);
        }
    }
}
