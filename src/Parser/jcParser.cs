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
            string t = null;
            string all = null;
            int length = code.Length;
            int row = 0;
            int p = 0;
            for (int i = 0; i < length; i++) {
                if (code[i] == '\n') {
                    row++;
                    t = (all ?? "").Trim();
                    if (String.IsNullOrEmpty(t)) {
                        all = null;
                        continue;
                    }
                    p = -1;
                    for (int q = 0; q < t.Length - 1 && p < 0; q++) {
                        if (t[q] == '"' || t[q] == '\'') {
                            for (char c = t[q++]; q < t.Length && t[q] != c; q++) {
                                if (t[q] == '\\') {
                                    q++;
                                }
                            }
                        } else if (t[q] == '/' && t[q + 1] == '/') {
                            p = q;
                        }
                    }
                    if (p >= 0) {
                        t = t.Substring(0, p).Trim();
                        if (String.IsNullOrEmpty(t)) {
                            all = null;
                            continue;
                        }
                    }
                    line = new jcLine(t, row);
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
