using System;
using System.Collections.Generic;
using System.Linq;
using JassOptimizer.CodeElements;

namespace JassOptimizer {
    class jcDesobjusificator {
        private static readonly string[] KEYWORDS = { "and", "array", "boolean", "call", "code", "constant", "debug", "else", "elseif", "endfunction", "endglobals", "endif", "endloop", "exitwhen", "extends", "false", "function", "globals", "handle", "if", "integer", "local", "loop", "native", "not", "nothing", "null", "or", "real", "return", "returns", "set", "string", "takes", "then", "true", "type" };
        public Dictionary<string, jcGlobal> Globals { get; private set; }
        public Dictionary<string, jcFunction> Functions { get; private set; }
        public jcDesobjusificator(Dictionary<string, jcGlobal> globals, Dictionary<string, jcFunction> functions) {
            this.Globals = new Dictionary<string, jcGlobal>();
            this.Functions = new Dictionary<string, jcFunction>();
            long n = globals.Count;
            List<string> reserved = new List<string>(KEYWORDS.Concat(globals.Keys));
            foreach (jcFunction function in functions.Values) {
                if (function.Parameters != null) {
                    reserved.AddRange(function.Parameters.Select(p => p.Name));
                }
                if (function.Name != "main" && function.Name != "config") {
                    n++;
                    reserved.Add(function.Name);
                }
                if (function.Locals != null) {
                    n += function.Locals.Length;
                    reserved.AddRange(function.Locals.Select(l => l.Name));
                }
            }
            int power = Convert.ToInt32(Math.Log(Math.Max(n, 1), Math.E) / Math.Log(52, Math.E));
            if (power < 1) {
                power = 1;
            }
            while (Math.Pow(52, power) <= n + reserved.Distinct().Count(r => r.Length == power)) {
                power++;
            }
            Dictionary<string, string> renamed = new Dictionary<string, string>();
            foreach (jcGlobal global in globals.Values) {
                if (!renamed.ContainsKey(global.Name)) {
                    renamed.Add(global.Name, generateName(power, renamed, reserved));
                }
            }
            foreach (jcFunction function in functions.Values) {
                if (function.Name != "main" && function.Name != "config" && !renamed.ContainsKey(function.Name)) {
                    renamed.Add(function.Name, generateName(power, renamed, reserved));
                }
                if (function.Locals != null && function.Locals.Length > 0) {
                    for (int t = 0; t < function.Locals.Length; t++) {
                        if (!renamed.ContainsKey(function.Locals[t].Name)) {
                            renamed.Add(function.Locals[t].Name, generateName(power, renamed, reserved));
                        }
                    }
                }
            }
            string name;
            {
                List<string> def = new List<string>();
                foreach (jcGlobal global in globals.Values) {
                    def.Clear();
                    name = renamed[global.Name];
                    if (!this.Globals.ContainsKey(name)) {
                        if (global.Default != null && global.Default.Length > 0) {
                            for (int t = 0; t < global.Default.Length; t++) {
                                if (renamed.ContainsKey(global.Default[t])) {
                                    def.Add(renamed[global.Default[t]]);
                                } else {
                                    def.Add(global.Default[t]);
                                }
                            }
                        }
                        if (def.Count > 0) {
                            this.Globals.Add(name, new jcGlobal(global.Constant, global.Type, global.Array, name, def.ToArray()));
                        } else {
                            this.Globals.Add(name, new jcGlobal(global.Constant, global.Type, global.Array, name, null));
                        }
                    }
                }
            }
            List<string[]> code = new List<string[]>();
            List<string> line = new List<string>();
            List<jcFunction.jcLocal> locals = new List<jcFunction.jcLocal>();
            string local;
            foreach (jcFunction function in functions.Values) {
                locals.Clear();
                code.Clear();
                if (function.Name == "config") {
                    name = "config";
                } else if (function.Name == "main") {
                    name = "main";
                } else {
                    name = renamed[function.Name];
                }
                if (!this.Functions.ContainsKey(name)) {
                    List<string> parameters = new List<string>();
                    if (function.Parameters != null) {
                        parameters.AddRange(function.Parameters.Select(p => p.Name));
                    }
                    if (function.Locals != null && function.Locals.Length > 0) {
                        List<string> loc = new List<string>();
                        for (int t = 0; t < function.Locals.Length; t++) {
                            loc.Clear();
                            local = renamed[function.Locals[t].Name];
                            if (function.Locals[t].Default != null && function.Locals[t].Default.Length > 0) {
                                for (int u = 0; u < function.Locals[t].Default.Length; u++) {
                                    if (renamed.ContainsKey(function.Locals[t].Default[u]) && !parameters.Contains(function.Locals[t].Default[u])) {
                                        loc.Add(renamed[function.Locals[t].Default[u]]);
                                    } else {
                                        loc.Add(function.Locals[t].Default[u]);
                                    }
                                }
                            }
                            if (loc.Count > 0) {
                                locals.Add(new jcFunction.jcLocal(function.Locals[t].Type, function.Locals[t].Array, local, loc.ToArray()));
                            } else {
                                locals.Add(new jcFunction.jcLocal(function.Locals[t].Type, function.Locals[t].Array, local, null));
                            }
                        }
                    }
                    if (function.Code != null && function.Code.Length > 0) {
                        string func;
                        for (int t = 0; t < function.Code.Length; t++) {
                            line.Clear();
                            if (function.Code[t].Words != null && function.Code[t].Words.Length > 0) {
                                for (int u = 0; u < function.Code[t].Words.Length; u++) {
                                    if (renamed.ContainsKey(function.Code[t].Words[u]) && !parameters.Contains(function.Code[t].Words[u])) {
                                        line.Add(renamed[function.Code[t].Words[u]]);
                                    } else if (function.Code[t].Words[u][0] == '\"' && function.Code[t].Words[u][function.Code[t].Words[u].Length - 1] == '\"') {
                                        func = function.Code[t].Words[u].Substring(1, function.Code[t].Words[u].Length - 2);
                                        if (functions.ContainsKey(func) && renamed.ContainsKey(func)) {
                                            line.Add("\"" + renamed[functions[func].Name] + "\"");
                                        } else {
                                            line.Add(function.Code[t].Words[u]);
                                        }
                                    } else {
                                        line.Add(function.Code[t].Words[u]);
                                    }
                                }
                            }
                            if (line.Count > 0) {
                                code.Add(line.ToArray());
                            }
                        }
                    }
                    if (locals.Count > 0 && code.Count > 0) {
                        this.Functions.Add(name, new jcFunction(function.Constant, name, function.Parameters, function.ReturnType, locals.ToArray(), code.ToArray()));
                    } else if (locals.Count <= 0 && code.Count > 0) {
                        this.Functions.Add(name, new jcFunction(function.Constant, name, function.Parameters, function.ReturnType, null, code.ToArray()));
                    } else if (locals.Count > 0 && code.Count <= 0) {
                        this.Functions.Add(name, new jcFunction(function.Constant, name, function.Parameters, function.ReturnType, locals.ToArray(), null));
                    } else if (locals.Count <= 0 && code.Count <= 0) {
                        this.Functions.Add(name, new jcFunction(function.Constant, name, function.Parameters, function.ReturnType, null, null));
                    } else {
                        throw new InvalidOperationException("reached unexpected code");
                    }
                }
            }
        }
        private static string generateName(int length, Dictionary<string, string> used, List<string> reserved) {
            Random r = new Random();
            string result = "";
            do {
                result = "";
                for (int t = 0; t < length; t++) {
                    switch (r.Next(0, 52)) {
                        case 0: { result += "a"; break; }
                        case 1: { result += "b"; break; }
                        case 2: { result += "c"; break; }
                        case 3: { result += "d"; break; }
                        case 4: { result += "e"; break; }
                        case 5: { result += "f"; break; }
                        case 6: { result += "g"; break; }
                        case 7: { result += "h"; break; }
                        case 8: { result += "i"; break; }
                        case 9: { result += "j"; break; }
                        case 10: { result += "k"; break; }
                        case 11: { result += "l"; break; }
                        case 12: { result += "m"; break; }
                        case 13: { result += "n"; break; }
                        case 14: { result += "o"; break; }
                        case 15: { result += "p"; break; }
                        case 16: { result += "q"; break; }
                        case 17: { result += "r"; break; }
                        case 18: { result += "s"; break; }
                        case 19: { result += "t"; break; }
                        case 20: { result += "u"; break; }
                        case 21: { result += "v"; break; }
                        case 22: { result += "w"; break; }
                        case 23: { result += "x"; break; }
                        case 24: { result += "y"; break; }
                        case 25: { result += "z"; break; }
                        case 26: { result += "A"; break; }
                        case 27: { result += "B"; break; }
                        case 28: { result += "C"; break; }
                        case 29: { result += "D"; break; }
                        case 30: { result += "E"; break; }
                        case 31: { result += "F"; break; }
                        case 32: { result += "G"; break; }
                        case 33: { result += "H"; break; }
                        case 34: { result += "I"; break; }
                        case 35: { result += "J"; break; }
                        case 36: { result += "K"; break; }
                        case 37: { result += "L"; break; }
                        case 38: { result += "M"; break; }
                        case 39: { result += "N"; break; }
                        case 40: { result += "O"; break; }
                        case 41: { result += "P"; break; }
                        case 42: { result += "Q"; break; }
                        case 43: { result += "R"; break; }
                        case 44: { result += "S"; break; }
                        case 45: { result += "T"; break; }
                        case 46: { result += "U"; break; }
                        case 47: { result += "V"; break; }
                        case 48: { result += "W"; break; }
                        case 49: { result += "X"; break; }
                        case 50: { result += "Y"; break; }
                        case 51: { result += "Z"; break; }
                        default: { t--; break; }
                    }
                }
            } while (used.ContainsValue(result) || used.ContainsKey(result) || reserved.Contains(result));
            return result;
        }
    }
}
