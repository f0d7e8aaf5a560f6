// Stand-in for the instrument framework's SCPI parser: a list of headers, each running a command or
// answering a query. A header such as "[:SENSe]:RADio:DEVice" takes its bracketed parts optionally and
// each keyword in its short (upper-case) or long form, in any case.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;
using Keysight.SA.Data;

namespace Keysight.Ccl.Api.UI.Scpi
{
    public class ScpiTree
    {
        private readonly List<Tuple<Regex, bool, Func<string, string>>> m_nodes = new List<Tuple<Regex, bool, Func<string, string>>>();

        internal void Add(string pattern, bool query, Func<string, string> handler)
        {
            string expression = Regex.Replace(pattern, @"\[|\]|([A-Z]+)([a-z]*)", m =>
                m.Value == "[" ? "(?:" : m.Value == "]" ? ")?" : "(?:" + m.Groups[1].Value + "|" + m.Value + ")");
            m_nodes.Add(Tuple.Create(new Regex("^" + expression + "$", RegexOptions.IgnoreCase), query, handler));
        }

        /// <summary>
        /// Runs one SCPI line; answers a query, null for a command, or an error string.
        /// </summary>
        public string Run(string line)
        {
            string[] parts = line.Trim().Split(new[] { ' ' }, 2);
            string header = ":" + parts[0].TrimStart(':');
            bool query = header.EndsWith("?");
            header = header.TrimEnd('?');
            foreach (Tuple<Regex, bool, Func<string, string>> node in m_nodes)
            {
                if (node.Item2 == query && node.Item1.IsMatch(header))
                {
                    try
                    {
                        return node.Item3(parts.Length > 1 ? parts[1].Trim() : null);
                    }
                    catch (Exception e) when (e is ArgumentException || e is FormatException)
                    {
                        return "-224,\"Illegal parameter value\"";
                    }
                }
            }
            return "-113,\"Undefined header\"";
        }
    }

    public class ScpiExtender
    {
        private readonly ScpiTree m_tree;

        internal ScpiExtender(ScpiTree tree)
        {
            m_tree = tree;
        }

        public void SetScpiCommand(IParameter param, string pattern)
        {
            m_tree.Add(pattern, false, argument =>
            {
                if (!param.Enabled)
                {
                    return "-221,\"Settings conflict\"";
                }
                param.Value = Parse(param.Value.GetType(), argument);
                return null;
            });
        }

        public void SetScpiQuery(IParameter param, string pattern)
        {
            m_tree.Add(pattern, true, argument => Format(param.Value));
        }

        public void SetScpiAlias(IParameter param, string pattern, bool command, bool query)
        {
            if (command)
            {
                SetScpiCommand(param, pattern);
            }
            if (query)
            {
                SetScpiQuery(param, pattern);
            }
        }

        public void SetImmediateActionCommand(ImmediateAction action, string pattern)
        {
            m_tree.Add(pattern, false, argument =>
            {
                action.Run();
                return null;
            });
        }

        private static object Parse(Type type, string argument)
        {
            if (type.IsEnum)
            {
                return Enum.Parse(type, argument, true);
            }
            if (type == typeof(bool))
            {
                switch (argument.ToUpperInvariant())
                {
                    case "1":
                    case "ON":
                        return true;
                    case "0":
                    case "OFF":
                        return false;
                }
                throw new FormatException();
            }
            return double.Parse(argument, CultureInfo.InvariantCulture);
        }

        private static string Format(object value)
        {
            if (value is bool)
            {
                return (bool)value ? "1" : "0";
            }
            return value is Enum ? value.ToString().ToUpperInvariant() : Convert.ToString(value, CultureInfo.InvariantCulture);
        }
    }
}
