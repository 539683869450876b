using System.IO;
using Markdig;

namespace Daldevel.RemoteDesktopManager.Business.Helpers
{
    /// <summary>
    /// Turns the Markdown text of documents and handbooks into an HTML page with a style sheet.
    /// </summary>
    public static class MarkdownHelper
    {
        #region Members
        private static readonly MarkdownPipeline Pipeline = new MarkdownPipelineBuilder().UseAdvancedExtensions().Build();
        #endregion

        #region Methods
        /// <summary>
        /// An HTML page that shows the Markdown text, styled by the given CSS.
        /// </summary>
        public static string GenerateMarkdown(string text, string style)
        {
            string body = Markdown.ToHtml(text ?? string.Empty, Pipeline);

            return "<!DOCTYPE html>\r\n<html>\r\n<head>\r\n<meta charset=\"utf-8\"/>\r\n<style>\r\n"
                + (style ?? string.Empty)
                + "\r\n</style>\r\n</head>\r\n<body class=\"markdown-body\">\r\n"
                + body
                + "\r\n</body>\r\n</html>\r\n";
        }

        /// <summary>
        /// The text of a resource embedded in the program; empty when it holds none of that name.
        /// </summary>
        public static string GetResourceContent(string resourceName)
        {
            using (Stream stream = typeof(MarkdownHelper).Assembly.GetManifestResourceStream(resourceName))
            {
                if (stream == null)
                {
                    return string.Empty;
                }

                using (var reader = new StreamReader(stream))
                {
                    return reader.ReadToEnd();
                }
            }
        }
        #endregion
    }
}
