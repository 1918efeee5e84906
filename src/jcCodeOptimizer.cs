/*
 * Shrinks a parsed script in two phases. First a loop drops unused globals, unused functions and
 * functions whose removal loses no call, and records single-token constants for inlining,
 * repeating until a pass finds nothing new, because each removal can leave other items
 * unreferenced. Then every kept global and function is rewritten: inlined names become their
 * values, calls to removed functions are cut out while calls nested in their arguments are kept,
 * and locals no longer referenced are dropped.
 */
namespace JassOptimizer
{
    using CodeElements;

    using System;
    using System.Collections.Generic;

    internal class jcCodeOptimizer
    {
        public Dictionary<string, jcGlobal> Globals { get; private set; }
        public Dictionary<string, jcFunction> Functions { get; private set; }

        /// <summary>
        /// True when every character is an ASCII letter, digit or underscore, and for the empty
        /// string; used to tell an identifier in front of ( from an operator or literal.
        /// </summary>
        internal static bool NoSpecialChars(string s)
        {
            foreach (char c in s)
                if (c != 'a' && c != 'b' && c != 'c' && c != 'd' && c != 'e' && c != 'f' && c != 'g' && c != 'h' && c != 'i' && c != 'j' && c != 'k' && c != 'l' && c != 'm' && c != 'n' && c != 'o' && c != 'p' && c != 'q' && c != 'r' && c != 's' && c != 't' && c != 'u' && c != 'v' && c != 'w' && c != 'x' && c != 'y' && c != 'z' && c != 'A' && c != 'B' && c != 'C' && c != 'D' && c != 'E' && c != 'F' && c != 'G' && c != 'H' && c != 'I' && c != 'J' && c != 'K' && c != 'L' && c != 'M' && c != 'N' && c != 'O' && c != 'P' && c != 'Q' && c != 'R' && c != 'S' && c != 'T' && c != 'U' && c != 'V' && c != 'W' && c != 'X' && c != 'Y' && c != 'Z' && c != '1' && c != '2' && c != '3' && c != '4' && c != '5' && c != '6' && c != '7' && c != '8' && c != '9' && c != '0' && c != '_')
                    return false;
            return true;
        }

        public jcCodeOptimizer(jcCode c)
        {
            if (c == null)
                throw new ArgumentNullException("can't optimize null-code");

            // Name to value token of every inlined global; kept across passes and applied in the
            // rewrite phase.
            Dictionary<string, string> inlineGlobal = new Dictionary<string, string>();
            // Names of removed functions that kept code may still call; the rewrite phase strips
            // those calls.
            List<string> uselessFunctions = new List<string>();
            Dictionary<string, jcGlobal> globals = c.Globals;
            Dictionary<string, jcFunction> functions = c.Functions;
            Dictionary<string, jcGlobal>.ValueCollection gc = null;
            Dictionary<string, jcFunction>.ValueCollection fc = null;
            int foundEntrys = 0;
            // Each pass reads the previous pass's survivors and builds fresh dictionaries.
            // Example: if A is called only by B and nothing calls B, the first pass drops B while
            // A still counts as used through B; the second pass, without B, drops A; the third
            // finds nothing and ends the loop.
            do
            {
                foundEntrys = 0;

                this.Globals = new Dictionary<string, jcGlobal>();
                this.Functions = new Dictionary<string, jcFunction>();
                gc = globals.Values;
                fc = functions.Values;

                foreach (jcGlobal global in gc)
                {
                    if (global.IsUsed(gc, fc))
                    {
                        // An inlineable global is recorded and left out of the kept set; its uses
                        // are replaced by its value after the loop.
                        if (!global.CanInline)
                            this.Globals.Add(global.Name, new jcGlobal(global));
                        else
                        {
                            if (!inlineGlobal.ContainsKey(global.Name))
                            {
                                inlineGlobal.Add(global.Name, global.Default[0]);
                                Console.WriteLine("Found inlineable Global: " + global.Name);
                                foundEntrys++;
                            }
                        }
                    }
                    else
                    {
                        Console.WriteLine("Found unused Global: " + global.Name);
                        foundEntrys++;
                    }
                }
                // From here function usage is checked against the globals kept in this pass, so
                // inlined or dropped globals no longer keep a function alive.
                gc = this.Globals.Values;

                foreach (jcFunction function in fc)
                {
                    // main and config are never removed, whether referenced or not.
                    if (function.Name == "main" || function.Name == "config")
                        this.Functions.Add(function.Name, new jcFunction(function));
                    else if (function.IsUsed(gc, fc))
                    {
                        // A useless function is dropped even though it is referenced; the calls to
                        // it are rewritten by updateFunction.
                        if (!function.IsUseless())
                            this.Functions.Add(function.Name, new jcFunction(function));
                        else if (!uselessFunctions.Contains(function.Name))
                        {
                            uselessFunctions.Add(function.Name);
                            Console.WriteLine("Found useless Function: " + function.Name); 
                            foundEntrys++;
                        }
                    }
                    else
                    {
                        if (!uselessFunctions.Contains(function.Name))
                        {
                            uselessFunctions.Add(function.Name);
                            foundEntrys++;
                            Console.WriteLine("Found unused Function: " + function.Name);
                        }
                    }
                }

                // The next pass works on this pass's result.
                globals = this.Globals;
                functions = this.Functions;
            }
            while (foundEntrys > 0);                

            Dictionary<string, jcGlobal> newGlobals = new Dictionary<string,jcGlobal>();
            foreach (jcGlobal g in this.Globals.Values)
                newGlobals.Add(g.Name, this.updateGlobal(g, inlineGlobal));
            this.Globals = null;
            this.Globals = newGlobals;

            Dictionary<string, jcFunction> newFunctions = new Dictionary<string, jcFunction>();
            // c.Functions is passed because removed functions are no longer in this.Functions, and
            // their parameters decide how a call to them is rewritten.
            foreach (jcFunction f in this.Functions.Values)
                newFunctions.Add(f.Name, this.updateFunction(f, inlineGlobal, uselessFunctions, c.Functions));
            this.Functions = null;
            this.Functions = newFunctions;

            System.GC.Collect();
        }

        /// <summary>
        /// Replaces each inlined global name in g's initial value by its value token; a missing or
        /// empty value stays null.
        /// </summary>
        private jcGlobal updateGlobal(jcGlobal g, Dictionary<string, string> ig)
        {
            List<string> def = new List<string>();
            if (g.Default != null && g.Default.Length > 0)
            {
                for (int i = 0; i < g.Default.Length; ++i)
                {
                    if (ig.ContainsKey(g.Default[i]))
                        def.Add(ig[g.Default[i]]);
                    else
                        def.Add(g.Default[i]);
                }
            }

            if(def.Count > 0)
                return new jcGlobal(g.Constant, g.Type, g.Array, g.Name, def.ToArray());
            else
                return new jcGlobal(g.Constant, g.Type, g.Array, g.Name, null);
        }
        /// <summary>
        /// Rewrites one kept function: substitutes inlined globals, replaces lines that call a
        /// removed function, and keeps only the locals that the remaining lines, or the initial
        /// values of other kept locals, refer to.
        /// </summary>
        private jcFunction updateFunction(jcFunction f, Dictionary<string, string> ig, List<string> uf, Dictionary<string, jcFunction> origFunctions)
        {
            Dictionary<string, jcFunction.jcLocal> locals = new Dictionary<string, jcFunction.jcLocal>();

            if (f.Locals != null && f.Locals.Length > 0)
            {
                for (int i = 0; i < f.Locals.Length; ++i)
                {
                    // Local names must be distinct, or Dictionary.Add throws.
                    locals.Add(f.Locals[i].Name, f.Locals[i]);
                    if (f.Locals[i].Default != null && f.Locals[i].Default.Length > 0)
                    {
                        for (int j = 0; j < f.Locals[i].Default.Length; ++j)
                        {
                            // Changes the Default array in place; since jcLocal copies share it,
                            // the edit also shows in the function objects this one was copied
                            // from.
                            if (ig.ContainsKey(f.Locals[i].Default[j]))
                                f.Locals[i].Default[j] = ig[f.Locals[i].Default[j]];
                        }
                    }
                }
            }

            List<string[]> lcode = new List<string[]>();

            if (f.Code != null && f.Code.Length > 0)
            {
                for (int i = 0; i < f.Code.Length; ++i)
                {
                    if (f.Code[i].Words != null && f.Code[i].Words.Length > 0)
                    {
                        List<string> cline = new List<string>();
                        int uselessFunctionPos = -1;
                        
                        // A removed function's name counts as a call only when it is an identifier
                        // followed directly by (; the scan stops there, and words before it are
                        // copied with inlined globals replaced.
                        for (int j = 0; j < f.Code[i].Words.Length; ++j)
                        {
                            //useless function
                            
                            if (j + 1 < f.Code[i].Words.Length && uf.Contains(f.Code[i].Words[j]) && f.Code[i].Words[j + 1] == "(" && NoSpecialChars(f.Code[i].Words[j]))
                            {
                                uselessFunctionPos = j;
                                break;
                            }
                            else
                            {
                                //inline Global
                                if (ig.ContainsKey(f.Code[i].Words[j]))
                                    cline.Add(ig[f.Code[i].Words[j]]);
                                else
                                    cline.Add(f.Code[i].Words[j]);
                            }
                        }

                        if (uselessFunctionPos == -1)
                        {
                            //no call of useless function

                            if (cline.Count > 0)
                                lcode.Add(cline.ToArray());
                        }
                        else
                        {
                            //call of useless function

                            jcFunction tar = origFunctions[f.Code[i].Words[uselessFunctionPos]];
                            // The whole line, including any words before the call such as set x =,
                            // is replaced. With parameters, the arguments may contain calls, which
                            // are kept as separate call lines; without parameters nothing is
                            // emitted for the line.
                            if (tar.Parameters != null && tar.Parameters.Length > 0)
                            {
                                int subBracketsCount = 0;
                                bool lineFound = false;
                                cline.Clear();
                                cline.Add(jcCode.CALL);

                                // Starts after the function name and its (. While no call is open,
                                // only an identifier followed by ( starts one; other tokens are
                                // skipped, and once its brackets balance the collected call is
                                // emitted. Example: call Useless ( Foo ( 1 ) , 2 ) becomes call
                                // Foo ( 1 ); the comma, the 2 and the last ) are skipped.
                                for (int j = uselessFunctionPos + 2; j < f.Code[i].Words.Length; ++j)
                                {
                                    string word = f.Code[i].Words[j];
                                    if (ig.ContainsKey(word))
                                        word = ig[word];
                                    //outside of a call only the name of the next call is kept
                                    if (subBracketsCount == 0 && cline.Count == 1 && !(j + 1 < f.Code[i].Words.Length && f.Code[i].Words[j + 1] == "(" && NoSpecialChars(word)))
                                        continue;
                                    cline.Add(word);
                                    if (word == "(")
                                    {
                                        subBracketsCount++;
                                        lineFound = true;
                                    }
                                    if (word == ")")
                                        --subBracketsCount;

                                    if (subBracketsCount == 0)
                                    {
                                        if (lineFound)
                                        {
                                            if (cline.Count > 1)
                                                lcode.Add(cline.ToArray());
                                            subBracketsCount = 0;
                                            lineFound = false;
                                            cline.Clear();
                                            cline.Add(jcCode.CALL);
                                        }
                                    }
                                }
                            }

                            
                            //no params -> no local-var -> no code
                        }
                    }
                }
            }

            //localvars aus lcodes einlesen
            List<jcFunction.jcLocal> usedLocals = new List<jcFunction.jcLocal>();
            // First pass: a local is used if its name appears as a token in any rewritten line.
            foreach (string[] subLines in lcode)
            {
                for (int i = 0; i < subLines.Length; ++i)
                {
                    if (locals.ContainsKey(subLines[i]))
                    {
                        jcFunction.jcLocal l = locals[subLines[i]];
                        if (!usedLocals.Contains(l))
                            usedLocals.Add(l);
                    }
                }
            }

            //localvars aus default-Statements einlesen
            int currentFound = 0;

            List<jcFunction.jcLocal> newUsedLocals = new List<jcFunction.jcLocal>();

            // Then add locals named in the initial values of used locals, repeating until none is
            // new. Example: code uses x, x = y + 1 and y = z: the first round adds y, the second
            // adds z, the third adds none.
            do
            {
                currentFound = 0;
                foreach (jcFunction.jcLocal l in usedLocals)
                {
                    if (l.Default != null && l.Default.Length > 0)
                    {
                        for (int i = 0; i < l.Default.Length; ++i)
                        {
                            if (locals.ContainsKey(l.Default[i]))
                                newUsedLocals.Add(locals[l.Default[i]]);
                        }
                    }
                }
                foreach (jcFunction.jcLocal l in newUsedLocals)
                {
                    if (!usedLocals.Contains(l))
                    {
                        usedLocals.Add(l);
                        ++currentFound;
                    }
                }
                newUsedLocals.Clear();
            }
            while (currentFound > 0);
            
            // Locals come out in the order they were found, not in declaration order.
            return new jcFunction(f, usedLocals, lcode);
        }
    }
}
