using System;
using System.Collections.Generic;
using System.Linq;

namespace JassOptimizer {
    class jcParser {
        public readonly jcLine[] Lines;
        public override string ToString() {
            string lines = "<null>";
            if (this.Lines != null) {
                lines = "";
                for (int t = 0; t < this.Lines.Length; t++) {
                    lines += Environment.NewLine + this.Lines[t].ToString();
                }
                lines = lines.Substring(1);
            }
            return "Lines:" + Environment.NewLine + lines;
        }
        public jcParser(string code) {
            if (String.IsNullOrEmpty(code)) {
                throw new ArgumentNullException("can't find any code to parse");
            }
            code += "\n";
            List<jcLine> lines = new List<jcLine>();
            jcLine line = null;
            string text = null;
            string all = null;
            int length = code.Length;
            int row = 0;
            int p = 0;
            for (int i = 0; i < length; i++) {
                if (code[i] == '\n') {
                    row++;
                    text = (all ?? "").Trim();
                    if (String.IsNullOrEmpty(text)) {
                        all = null;
                        continue;
                    }
                    p = -1;
                    for (int q = 0; q < text.Length - 1 && p < 0; q++) {
                        if (text[q] == '"' || text[q] == '\'') {
                            for (char c = text[q++]; q < text.Length && text[q] != c; q++) {
                                if (text[q] == '\\') {
                                    q++;
                                }
                            }
                        } else if (text[q] == '/' && text[q + 1] == '/') {
                            p = q;
                        }
                    }
                    if (p >= 0) {
                        text = text.Substring(0, p).Trim();
                        if (String.IsNullOrEmpty(text)) {
                            all = null;
                            continue;
                        }
                    }
                    line = new jcLine(text, row);
                    if (line != null && line.Words != null) {
                        lines.Add(line);
                    }
                    line = null;
                    all = null;
                } else {
                    all += code[i];
                }
            }
            if (lines.Count > 0) {
                this.Lines = lines.ToArray();
            }
        }
    }
}
