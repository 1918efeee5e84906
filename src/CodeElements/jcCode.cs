/*
 * Splits the parser's word-split lines into a model of a script. Every line between a globals line
 * and its endglobals line becomes a jcGlobal, and every run from a function header to its
 * endfunction line becomes a jcFunction, both stored by name. Lines outside these blocks are
 * skipped. The keyword constants declared here are the words the rest of the program compares
 * tokens against and writes back out.
 */
namespace JassOptimizer.CodeElements
{
    using System;
    using System.Collections.Generic;

    internal class jcCode
    {
        public const string GLOBALS = "globals";
        public const string ENDGLOBALS = "endglobals";
        public const string FUNCTION = "function";
        public const string ENDFUNCTION = "endfunction";
        public const string CONSTANT = "constant";
        public const string ARRAY = "array";
        public const string TAKES = "takes";
        public const string RETURNS = "returns";
        public const string LOCAL = "local";
        public const string LOOP = "loop";
        public const string IF = "if";
        public const string EXITWHEN = "exitwhen";
        public const string ENDLOOP = "endloop";
        public const string SET = "set";
        public const string RETURN = "return";
        public const string ELSEIF = "elseif";
        public const string ELSE = "else";
        public const string CALL = "call";

        /// <summary>
        /// Filled once by the constructor; because Dictionary.Add is used, a second global or
        /// function with the same name throws ArgumentException.
        /// </summary>
        public readonly Dictionary<string, jcGlobal> Globals;
        public readonly Dictionary<string, jcFunction> Functions;

        /// <summary>
        /// Debug dump, not script text: each entry's own ToString on its own line, under Globals:
        /// and Functions: headings.
        /// </summary>
        public override string ToString()
        {
            string s_globals = "";
            string s_functions = "";

            foreach (jcGlobal g in this.Globals.Values)
                s_globals = s_globals + Environment.NewLine + g.ToString();

            foreach (jcFunction f in this.Functions.Values)
                s_functions = s_functions + Environment.NewLine + f.ToString();

            return "Globals:" + s_globals + Environment.NewLine + Environment.NewLine + "Functions:" + s_functions;
        }

        public jcCode(jcParser p)
        {
            if (p == null)
                throw new ArgumentNullException("can't load null-code");

            this.Globals = new Dictionary<string, jcGlobal>();
            this.Functions = new Dictionary<string, jcFunction>();

            string[] words;

            List<jcLine> lines_function = null;
            // True between a globals line and its endglobals line; while it is set no function
            // header is looked for, so every line in the block is parsed as a global.
            bool globalsLoaded = false;

            // Every line is read at words[0], so each parsed line must carry at least one word.
            for (int i = 0; i < p.Lines.Length; ++i)
            {
                words = p.Lines[i].Words;
                
                //globals
                if (words[0] == GLOBALS)
                    globalsLoaded = true;
                else if (globalsLoaded)
                {
                    if (words[0] == ENDGLOBALS)
                        globalsLoaded = false;
                    else
                    {
                        jcGlobal global = new jcGlobal(this, p.Lines[i]);
                        this.Globals.Add(global.Name, global);
                    }
                }

                //functions
                else if (lines_function == null)
                {
                    // A header needs at least three words (function Name takes ...); while no
                    // function is open, any other line is ignored.
                    if (words.Length > 2)
                    {
                        if (words[0] == FUNCTION || (words[0] == CONSTANT && words[1] == FUNCTION))
                        {
                            lines_function = new List<jcLine>();
                            lines_function.Add(p.Lines[i]);
                        }
                    }
                }

                else
                {
                    // The endfunction line itself is added to the list; jcFunction's parsing
                    // constructor leaves out the last line when it collects the body.
                    lines_function.Add(p.Lines[i]);
                    if (words[0] == ENDFUNCTION)
                    {
                        jcFunction function = new jcFunction(this, lines_function.ToArray());
                        this.Functions.Add(function.Name, function);
                        lines_function = null;
                    }
                }
            }
        }
    }
}
