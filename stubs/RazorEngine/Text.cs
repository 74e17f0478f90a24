// Stand-in for RazorEngine 3's encoded strings, written from Agility's callers (TemplateHelpers):
// a RawString is written into the page as it is. Both are RazorLight's IHtmlContent, which
// RazorLight writes without encoding.
using System.IO;
using System.Text.Encodings.Web;
using Microsoft.AspNetCore.Html;

namespace RazorEngine.Text
{
    public interface IEncodedString : IHtmlContent
    {
    }

    public class RawString : IEncodedString
    {
        private readonly string _value;

        public RawString(string value)
        {
            _value = value;
        }

        public void WriteTo(TextWriter writer, HtmlEncoder encoder)
        {
            writer.Write(_value);
        }

        public override string ToString()
        {
            return _value;
        }
    }
}
