// Stand-in for the grammars of the SpeechMagic SDK (see README.md): a grammar file is plain text,
// the file name without its extension is the grammar's name. Its lines:
//   # a comment
//   inactive                          the grammar is loaded but not active
//   concept <name> key=value ...      a concept, with its symbol attributes (display, type, ...)
//     <words> = key=value ...         a command of the concept above, with its semantic attributes;
//                                     a word <NAME> stands for a member of category NAME or for
//                                     words of text non-terminal NAME
//   category <name>                   a category; its members are set at run time
//     <words> = key=value ...         or listed below it
//   text <name>                       a text non-terminal, filled from a document's text
// Values may be quoted. Semantic attributes named id, audible and target are numbers, the rest text.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using SpeechMagic.Interop.SmIa;

namespace SpeechMagic.Interop.SmIaCore
{
    internal enum SymbolKind { Concept, Category, Text }

    internal class GrammarSymbol
    {
        public SymbolKind Kind;
        public string Name;
        public Dictionary<string, string> Attributes = new Dictionary<string, string>();
        public List<SCategoryMember> Members = new List<SCategoryMember>();
        public List<string> Commands = new List<string>();
        public string[] TextWords = new string[0];
    }

    internal class Grammar
    {
        public string Name;
        public bool Active = true;
        public List<GrammarSymbol> Symbols = new List<GrammarSymbol>();

        public static Grammar Read(string file)
        {
            Grammar grammar = new Grammar { Name = Path.GetFileNameWithoutExtension(file) };
            GrammarSymbol symbol = null;
            foreach (string raw in File.ReadAllLines(file))
            {
                string line = raw.Trim();
                if (line.Length == 0 || line.StartsWith("#"))
                    continue;
                if (char.IsWhiteSpace(raw[0]))
                {
                    if (symbol == null)
                        throw new FormatException(file + ": a command before any concept: " + line);
                    int eq = line.IndexOf('=');
                    string words = (eq < 0 ? line : line.Substring(0, eq)).Trim();
                    string attributes = eq < 0 ? "" : line.Substring(eq + 1);
                    if (symbol.Kind == SymbolKind.Category)
                        symbol.Members.Add(new SCategoryMember { terminal = words, semanticStatements = attributes, symbolAttributeDefinitions = "" });
                    else
                        symbol.Commands.Add(words + (attributes.Length > 0 ? " = " + attributes.Trim() : ""));
                    continue;
                }
                string[] parts = line.Split(new[] { ' ', '\t' }, 2, StringSplitOptions.RemoveEmptyEntries);
                switch (parts[0])
                {
                    case "inactive":
                        grammar.Active = false;
                        break;
                    case "concept":
                    case "category":
                    case "text":
                        string[] nameAndAttributes = parts[1].Split(new[] { ' ', '\t' }, 2, StringSplitOptions.RemoveEmptyEntries);
                        symbol = new GrammarSymbol
                        {
                            Kind = parts[0] == "concept" ? SymbolKind.Concept : parts[0] == "category" ? SymbolKind.Category : SymbolKind.Text,
                            Name = nameAndAttributes[0]
                        };
                        if (nameAndAttributes.Length > 1)
                            foreach (SSemanticAttribute a in ParseAttributes(nameAndAttributes[1], false))
                                symbol.Attributes[a.name] = (string)a.value;
                        grammar.Symbols.Add(symbol);
                        break;
                    default:
                        throw new FormatException(file + ": unknown line: " + line);
                }
            }
            return grammar;
        }

        private static readonly Regex sAttribute = new Regex("([A-Za-z_][\\w]*)\\s*=\\s*(?:\"([^\"]*)\"|([^;\\s]+))");

        /// <summary>The attributes of "a=1;b="x y";" or "a=1 b=x".</summary>
        public static List<SSemanticAttribute> ParseAttributes(string text, bool typed)
        {
            List<SSemanticAttribute> result = new List<SSemanticAttribute>();
            foreach (Match m in sAttribute.Matches(text ?? ""))
            {
                string name = m.Groups[1].Value;
                string value = m.Groups[2].Success ? m.Groups[2].Value : m.Groups[3].Value;
                bool number = typed && (name == "id" || name == "audible" || name == "target");
                result.Add(new SSemanticAttribute { name = name, value = number ? (object)int.Parse(value) : value });
            }
            return result;
        }

        public static string[] Words(string text)
        {
            return Regex.Replace(text.ToLowerInvariant(), "[^\\w'<>\\s]", " ").Split(new[] { ' ', '\t', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
        }
    }

    /// <summary>A spoken command found in the active grammars.</summary>
    internal class CommandMatch
    {
        public string Grammar;
        public string Symbol;
        public List<SSemanticAttribute> Attributes = new List<SSemanticAttribute>();
        public List<string> Texts = new List<string>();
    }

    internal class GrammarContainer : IGrammarContainer
    {
        private const int ErrorUnknownGrammar = -2144206800;
        internal readonly List<Grammar> Grammars = new List<Grammar>();

        public void Load(string[] files)
        {
            foreach (string file in files)
                Grammars.Add(Grammar.Read(file));
        }

        public string[] GetGrammars(GrammarQueryType queryType)
        {
            string[] names = Grammars.Where(g => queryType == GrammarQueryType.gqtAll || g.Active == (queryType == GrammarQueryType.gqtActive))
                .Select(g => g.Name).ToArray();
            return names.Length == 0 ? null : names;
        }

        public SGrammarErrorInfo[] GetSymbols(GrammarSymbolQueryType queryType, ref string[] grammarNames, out SGrammarSymbol[] symbols)
        {
            List<SGrammarErrorInfo> errors = new List<SGrammarErrorInfo>();
            List<SGrammarSymbol> found = new List<SGrammarSymbol>();
            foreach (string name in grammarNames ?? new string[0])
            {
                Grammar grammar = Grammars.Find(g => g.Name == name);
                if (grammar == null)
                {
                    errors.Add(new SGrammarErrorInfo { grammarName = name, grammarFile = "", symbolName = "", errorCode = ErrorUnknownGrammar, errorMessage = "The grammar is not loaded." });
                    continue;
                }
                if ((queryType == GrammarSymbolQueryType.gsqkActiveGrammarsAll || queryType == GrammarSymbolQueryType.gsqkActiveGrammarsConceptsOnly) && !grammar.Active)
                    continue;
                if (queryType == GrammarSymbolQueryType.gsqkNonActiveGrammarsConceptsOnly && grammar.Active)
                    continue;
                bool conceptsOnly = queryType == GrammarSymbolQueryType.gsqkActiveGrammarsConceptsOnly || queryType == GrammarSymbolQueryType.gsqkNonActiveGrammarsConceptsOnly;
                foreach (GrammarSymbol symbol in grammar.Symbols)
                    if (!conceptsOnly || symbol.Kind == SymbolKind.Concept)
                        found.Add(new SGrammarSymbol { grammarName = grammar.Name, symbolName = symbol.Name });
            }
            symbols = found.ToArray();
            return errors.Count == 0 ? null : errors.ToArray();
        }

        private GrammarSymbol Find(SGrammarSymbol symbol)
        {
            Grammar grammar = Grammars.Find(g => g.Name == symbol.grammarName);
            GrammarSymbol found = grammar == null ? null : grammar.Symbols.Find(s => s.Name == symbol.symbolName);
            if (found == null)
                throw new ArgumentException(string.Format("No symbol {0} in grammar {1}.", symbol.symbolName, symbol.grammarName));
            return found;
        }

        public SGrammarSymbolAttribute[] GetSymbolAttributes(ref SGrammarSymbol symbol)
        {
            GrammarSymbol found = Find(symbol);
            if (found.Attributes.Count == 0)
                return null;
            return found.Attributes.Select(a => new SGrammarSymbolAttribute { name = a.Key, value = a.Value }).ToArray();
        }

        public string[] GetCommands(ref SGrammarSymbol symbol)
        {
            return Find(symbol).Commands.Select(c => c.Split('=')[0].Trim()).ToArray();
        }

        public string[] GetCategoryMembers(ref SGrammarSymbol symbol)
        {
            return Find(symbol).Members.Select(m => m.terminal).ToArray();
        }

        public void SetCategoryMembers(ref SGrammarSymbol symbol, SetCategoryMode mode, ref SCategoryMember[] members)
        {
            GrammarSymbol found = Find(symbol);
            if (found.Kind != SymbolKind.Category)
                throw new ArgumentException(symbol.symbolName + " is not a category.");
            if (mode == SetCategoryMode.smReplace)
                found.Members.Clear();
            foreach (SCategoryMember member in members)
            {
                if (mode == SetCategoryMode.smRemove)
                    found.Members.RemoveAll(m => m.terminal == member.terminal);
                else
                    found.Members.Add(member);
            }
        }

        public void SetTextNonterminalFromDocument(ref SGrammarSymbol symbol, IDocument document, string text, bool supportUnknownWords)
        {
            GrammarSymbol found = Find(symbol);
            if (found.Kind != SymbolKind.Text)
                throw new ArgumentException(symbol.symbolName + " is not a text non-terminal.");
            found.TextWords = Grammar.Words(text ?? "");
        }

        /// <summary>The command of an active grammar whose words are the words heard, or null.</summary>
        public CommandMatch Match(string heard)
        {
            string[] words = Grammar.Words(heard);
            foreach (Grammar grammar in Grammars.Where(g => g.Active))
                foreach (GrammarSymbol concept in grammar.Symbols.Where(s => s.Kind == SymbolKind.Concept))
                    foreach (string command in concept.Commands)
                    {
                        int eq = command.IndexOf('=');
                        CommandMatch match = new CommandMatch { Grammar = grammar.Name, Symbol = concept.Name };
                        if (Match(grammar, Grammar.Words(eq < 0 ? command : command.Substring(0, eq)), 0, words, 0, match))
                        {
                            match.Attributes.InsertRange(0, Grammar.ParseAttributes(eq < 0 ? "" : command.Substring(eq + 1), true));
                            return match;
                        }
                    }
            return null;
        }

        private bool Match(Grammar grammar, string[] pattern, int p, string[] words, int w, CommandMatch match)
        {
            if (p == pattern.Length)
                return w == words.Length;
            string token = pattern[p];
            if (!token.StartsWith("<"))
                return w < words.Length && words[w] == token && Match(grammar, pattern, p + 1, words, w + 1, match);

            string name = token.Trim('<', '>');
            GrammarSymbol symbol = grammar.Symbols.Find(s => s.Kind != SymbolKind.Concept && string.Equals(s.Name, name, StringComparison.OrdinalIgnoreCase));
            if (symbol == null)
                return false;
            if (symbol.Kind == SymbolKind.Category)
            {
                foreach (SCategoryMember member in symbol.Members)
                {
                    string[] terminal = Grammar.Words(member.terminal);
                    if (terminal.Length > 0 && w + terminal.Length <= words.Length && terminal.SequenceEqual(words.Skip(w).Take(terminal.Length))
                        && Match(grammar, pattern, p + 1, words, w + terminal.Length, match))
                    {
                        match.Attributes.InsertRange(0, Grammar.ParseAttributes(member.semanticStatements, true));
                        return true;
                    }
                }
                return false;
            }
            for (int length = words.Length - w; length > 0; length--)
            {
                string[] span = words.Skip(w).Take(length).ToArray();
                if (Contains(symbol.TextWords, span) && Match(grammar, pattern, p + 1, words, w + length, match))
                {
                    match.Texts.Insert(0, string.Join(" ", span));
                    return true;
                }
            }
            return false;
        }

        private static bool Contains(string[] text, string[] span)
        {
            for (int i = 0; i + span.Length <= text.Length; i++)
                if (text.Skip(i).Take(span.Length).SequenceEqual(span))
                    return true;
            return false;
        }
    }
}
