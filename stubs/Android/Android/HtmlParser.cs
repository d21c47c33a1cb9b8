// Part of the Android WebView stand-in: reads a page's HTML into the element tree the page scripts see, in the
// form __build in WebDom.js takes: [TAG, {attributes}, [children]] for elements, strings for text.
using System.Collections.Generic;
using System.Globalization;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;

namespace Android.Webkit
{
    internal static class HtmlParser
    {
        private static readonly Regex Token = new Regex(
            @"<!--[\s\S]*?-->|<![^>]*>|<(script|style|textarea|title)\b((?:[^>""']|""[^""]*""|'[^']*')*)>([\s\S]*?)</\1\s*>|</([a-zA-Z][\w-]*)\s*>|<([a-zA-Z][\w-]*)((?:[^>""']|""[^""]*""|'[^']*')*)>|[^<]+|<",
            RegexOptions.IgnoreCase | RegexOptions.Compiled);

        private static readonly Regex Attribute = new Regex(
            @"([^\s=>/""']+)(?:\s*=\s*(?:""([^""]*)""|'([^']*)'|([^\s>]+)))?", RegexOptions.Compiled);

        private static readonly HashSet<string> VoidTags = new HashSet<string>
        {
            "AREA", "BASE", "BR", "COL", "EMBED", "HR", "IMG", "INPUT", "LINK", "META", "SOURCE", "TRACK", "WBR"
        };

        internal sealed class Element
        {
            public string Tag;
            public List<KeyValuePair<string, string>> Attributes = new List<KeyValuePair<string, string>>();
            public List<object> Children = new List<object>();

            public string Get(string name)
            {
                foreach (var attribute in Attributes)
                {
                    if (attribute.Key == name)
                    {
                        return attribute.Value;
                    }
                }
                return null;
            }
        }

        /// <summary>The top-level nodes of the page, and its scripts (inline code, or the src to fetch) in order.</summary>
        public static List<object> Parse(string html, List<Element> scripts)
        {
            // Unlike a browser's parser, no html, head or body elements are added and no end tag
            // is implied, so the tree holds just the tags the page writes; an end tag with no open
            // match is dropped.
            var root = new Element { Tag = "#root" };
            var stack = new List<Element> { root };
            foreach (Match match in Token.Matches(html ?? ""))
            {
                var top = stack[stack.Count - 1];
                if (match.Groups[1].Success)
                {
                    var element = Open(match.Groups[1].Value, match.Groups[2].Value);
                    var content = match.Groups[3].Value;
                    if (element.Tag == "SCRIPT" || element.Tag == "STYLE")
                    {
                        element.Children.Add(content);
                    }
                    else if (content.Length > 0)
                    {
                        element.Children.Add(WebUtility.HtmlDecode(content));
                    }
                    top.Children.Add(element);
                    if (element.Tag == "SCRIPT")
                    {
                        scripts.Add(element);
                    }
                }
                else if (match.Groups[4].Success)
                {
                    var tag = match.Groups[4].Value.ToUpperInvariant();
                    int index = stack.FindLastIndex(e => e.Tag == tag);
                    if (index > 0)
                    {
                        stack.RemoveRange(index, stack.Count - index);
                    }
                }
                else if (match.Groups[5].Success)
                {
                    var element = Open(match.Groups[5].Value, match.Groups[6].Value);
                    top.Children.Add(element);
                    // A trailing slash closes any tag here, while HTML ignores it on elements that
                    // are not void, so "<div/>" gets no children here but would in a browser.
                    if (!VoidTags.Contains(element.Tag) && !match.Groups[6].Value.TrimEnd().EndsWith("/"))
                    {
                        stack.Add(element);
                    }
                }
                else if (!match.Value.StartsWith("<!") || match.Value == "<")
                {
                    top.Children.Add(WebUtility.HtmlDecode(match.Value));
                }
            }
            return root.Children;
        }

        private static Element Open(string tag, string attributes)
        {
            var element = new Element { Tag = tag.ToUpperInvariant() };
            foreach (Match match in Attribute.Matches(attributes))
            {
                var value = match.Groups[2].Success ? match.Groups[2].Value : match.Groups[3].Success ? match.Groups[3].Value : match.Groups[4].Success ? match.Groups[4].Value : "";
                element.Attributes.Add(new KeyValuePair<string, string>(match.Groups[1].Value.ToLowerInvariant(), WebUtility.HtmlDecode(value)));
            }
            return element;
        }

        public static string ToJson(List<object> nodes)
        {
            var builder = new StringBuilder();
            Write(builder, nodes);
            return builder.ToString();
        }

        private static void Write(StringBuilder builder, List<object> nodes)
        {
            builder.Append('[');
            for (int i = 0; i < nodes.Count; i++)
            {
                if (i > 0)
                {
                    builder.Append(',');
                }
                if (nodes[i] is Element element)
                {
                    builder.Append('[').Append(Json.Quote(element.Tag)).Append(",{");
                    for (int a = 0; a < element.Attributes.Count; a++)
                    {
                        if (a > 0)
                        {
                            builder.Append(',');
                        }
                        builder.Append(Json.Quote(element.Attributes[a].Key)).Append(':').Append(Json.Quote(element.Attributes[a].Value));
                    }
                    builder.Append("},");
                    Write(builder, element.Tag == "SCRIPT" ? new List<object>() : element.Children);
                    builder.Append(']');
                }
                else
                {
                    builder.Append(Json.Quote((string)nodes[i]));
                }
            }
            builder.Append(']');
        }
    }

    internal static class Json
    {
        public static string Quote(string value)
        {
            if (value == null)
            {
                return "null";
            }
            var builder = new StringBuilder("\"");
            foreach (var c in value)
            {
                switch (c)
                {
                    case '"':
                        builder.Append("\\\"");
                        break;
                    case '\\':
                        builder.Append("\\\\");
                        break;
                    case '\n':
                        builder.Append("\\n");
                        break;
                    case '\r':
                        builder.Append("\\r");
                        break;
                    case '\t':
                        builder.Append("\\t");
                        break;
                    default:
                        if (c < 0x20 || c == '\u2028' || c == '\u2029')
                        {
                            builder.Append("\\u").Append(((int)c).ToString("x4", CultureInfo.InvariantCulture));
                        }
                        else
                        {
                            builder.Append(c);
                        }
                        break;
                }
            }
            return builder.Append('"').ToString();
        }
    }
}
