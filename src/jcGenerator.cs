/*
 * Turns the optimized globals and functions back into script text: one globals block, then each
 * function in the dictionaries' enumeration order. Every stored token is written back with single
 * spaces between tokens, so spacing differs from the input while the tokens stay in order.
 */
namespace JassOptimizer
{
    using CodeElements;

    using System;
    using System.Collections.Generic;

    internal static class jcGenerator
    {   
        public static string Generate(Dictionary<string, jcGlobal> globals, Dictionary<string, jcFunction> functions)
        {
            // Both dictionaries are required, though either may be empty.
            if (globals == null || functions == null)
                throw new ArgumentNullException("can't generate code from null-objects");

            string out_string = "";
            out_string = out_string + jcCode.GLOBALS + Environment.NewLine;
            foreach (jcGlobal global in globals.Values)
            {
                string s_global = "";
                if (global.Constant)
                    s_global = jcCode.CONSTANT + " ";
                s_global = s_global + global.Type + " ";

                if (global.Array)
                    s_global = s_global + jcCode.ARRAY + " ";
                s_global = s_global + global.Name;

                // A null or empty initial value writes no = at all.
                if (global.Default != null && global.Default.Length > 0)
                {
                    s_global = s_global + " =";
                    for (int i = 0; i < global.Default.Length; ++i)
                        s_global = s_global + " " + global.Default[i];
                }

                out_string = out_string + s_global + Environment.NewLine;
            }
            out_string = out_string + jcCode.ENDGLOBALS + Environment.NewLine;

            foreach (jcFunction function in functions.Values)
            {
                string s_function = "";

                if (function.Constant)
                    s_function = jcCode.CONSTANT + " ";
                // For the takes clause, both null and empty Parameters write nothing.
                s_function = s_function + jcCode.FUNCTION + " " + function.Name + " " + jcCode.TAKES + " ";

                //Parameter
                if (function.Parameters == null)
                    s_function = s_function + "nothing ";
                else if (function.Parameters.Length <= 0)
                    s_function = s_function + "nothing ";
                else
                {
                    string s_sub = "";
                    for (int i = 0; i < function.Parameters.Length; ++i)
                        s_sub = s_sub + ", " + function.Parameters[i].Type + " " + function.Parameters[i].Name;
                    // Substring(2) drops the leading comma and space; example: integer a and real
                    // b give integer a, real b.
                    s_function = s_function + s_sub.Substring(2) + " ";
                }

                s_function = s_function + jcCode.RETURNS + " " + function.ReturnType + Environment.NewLine;

                //Locals
                if (function.Locals != null && function.Locals.Length > 0)
                {
                    // Each local is written as local type [array] name [= tokens] on its own line.
                    string s_sub = "";
                    for (int i = 0; i < function.Locals.Length; ++i)
                    {
                        s_sub = s_sub + jcCode.LOCAL + " " + function.Locals[i].Type + " ";
                        if (function.Locals[i].Array)
                            s_sub = s_sub + jcCode.ARRAY + " ";
                        s_sub = s_sub + function.Locals[i].Name;

                        if (function.Locals[i].Default != null && function.Locals[i].Default.Length > 0)
                        {
                            s_sub = s_sub + " =";
                            for (int j = 0; j < function.Locals[i].Default.Length; ++j)
                                s_sub = s_sub + " " + function.Locals[i].Default[j];
                        }
                        s_sub = s_sub + Environment.NewLine;
                    }
                    s_function = s_function + s_sub;
                }

                //Code
                if (function.Code != null && function.Code.Length > 0)
                {
                    string s_sub = "";
                    for (int i = 0; i < function.Code.Length; ++i)
                    {
                        // Lines with no words are skipped; Substring(1) drops the space put before
                        // the first word. Example: [call, Foo, (, 1, )] becomes call Foo ( 1 ).
                        if (function.Code[i].Words != null && function.Code[i].Words.Length > 0)
                        {
                            string c_line = "";
                            for (int j = 0; j < function.Code[i].Words.Length; ++j)
                                c_line = c_line + " " + function.Code[i].Words[j];
                            s_sub = s_sub + c_line.Substring(1) + Environment.NewLine;
                        }
                    }
                    s_function = s_function + s_sub;
                }

                // Every function ends with endfunction and a newline, the last one included.
                s_function = s_function + jcCode.ENDFUNCTION;
                out_string = out_string + s_function + Environment.NewLine;
            }

            return out_string;
        }
    }
}
