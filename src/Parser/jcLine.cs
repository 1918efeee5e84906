using System;
using System.Collections.Generic;

namespace JassOptimizer {
    class jcLine {
        private const string SINGLE = "()[],=+-*/<>";
        public readonly string[] Words;
        public override string ToString() {
            return "Words: " + String.Join(" ", this.Words ?? new string[] { "<null>" });
        }
        public jcLine(string[] words) {
            this.Words = words;
        }
        public jcLine(jcLine l) {
            this.Words = l.Words;
        }
        public jcLine(string line, int row) {
            List<string> words = new List<string>();
            string word = "";
            for (int t = 0; t < line.Length; t++) {
                char c = line[t];
                if (c == '"' || c == '\'') {
                    int start = t;
                    for (t++; t < line.Length && line[t] != c; t++) {
                        if (line[t] == '\\') {
                            t++;
                        }
                    }
                    word += line.Substring(start, Math.Min(t + 1, line.Length) - start);
                } else if (Char.IsWhiteSpace(c) || SINGLE.IndexOf(c) >= 0 || (c == '!' && t + 1 < line.Length && line[t + 1] == '=')) {
                    if (word.Length > 0) {
                        words.Add(word);
                    }
                    word = "";
                    if (t + 1 < line.Length && line[t + 1] == '=' && "=!<>".IndexOf(c) >= 0) {
                        words.Add(line.Substring(t++, 2));
                    } else if (!Char.IsWhiteSpace(c)) {
                        words.Add(c.ToString());
                    }
                } else {
                    word += c;
                }
            }
            if (word.Length > 0) {
                words.Add(word);
            }
            if (words.Count > 0) {
                this.Words = words.ToArray();
            }
        }
    }
}
