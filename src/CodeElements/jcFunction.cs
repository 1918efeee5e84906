/*
 * Models one function as its header fields, its leading local declarations and its remaining body
 * lines, and answers the two questions the optimizer asks: whether other code refers to it, and
 * whether removing it can drop a call. A parsing constructor reads the lines jcCode collects;
 * other constructors copy a function or rebuild it from rewritten locals and lines, turning empty
 * results into null so later code tests for null. The nested jcParameter and jcLocal hold the
 * declared parameters and locals.
 */
namespace JassOptimizer.CodeElements
{
    using System;
    using System.Collections.Generic;

    internal class jcFunction
    {
        /// <summary>
        /// Constant stays false unless the header starts with constant; Parameters, Locals and Code
        /// are null rather than empty when there are none.
        /// </summary>
        public readonly bool Constant;
        public readonly string Name;
        public readonly jcParameter[] Parameters;
        public readonly string ReturnType;

        public readonly jcLocal[] Locals;
        public readonly jcLine[] Code;

        /// <summary>
        /// Copy used for functions kept by an optimizer pass: Locals and Code get new element
        /// objects, but Parameters is the same array, and each copied jcLocal still shares its
        /// Default array with the source, so in-place edits of an initial value show through both.
        /// </summary>
        public jcFunction(jcFunction f)
        {
            this.Constant = f.Constant;
            this.Name = f.Name;
            this.Parameters = f.Parameters;
            this.ReturnType = f.ReturnType;

            if (f.Locals == null)
                this.Locals = null;
            else
            {
                this.Locals = new jcLocal[f.Locals.Length];
                for (int i = 0; i < this.Locals.Length; ++i)
                    this.Locals[i] = new jcLocal(f.Locals[i]);
            }

            if (f.Code == null)
                this.Code = null;
            else
            {
                this.Code = new jcLine[f.Code.Length];
                for (int i = 0; i < this.Code.Length; ++i)
                    this.Code[i] = new jcLine(f.Code[i]);
            }
        }

        /// <summary>
        /// Builds one body line per word array; zero rows give null Code, not an empty array.
        /// </summary>
        public jcFunction(bool c, string n, jcParameter[] p, string r, jcLocal[] l, string[][] code)
        {
            this.Constant = c;
            this.Name = n;
            this.Parameters = p;
            this.ReturnType = r;

            this.Locals = l;

            if (code == null)
                this.Code = null;
            else
            {
                List<jcLine> listCode = new List<jcLine>();
                for (int i = 0; i < code.GetLength(0); ++i)
                    listCode.Add(new jcLine(code[i]));
                if (listCode.Count > 0)
                    this.Code = listCode.ToArray();
                else
                    this.Code = null;
            }
        }
        private jcFunction(bool c, string n, jcParameter[] p, string r, jcLocal[] l, jcLine[] code)
        {
            this.Constant = c;
            this.Name = n;
            this.Parameters = p;
            this.ReturnType = r;

            this.Locals = l;

            this.Code = code;
        }
        /// <summary>
        /// Rebuild used after optimization: header fields come from f, while locals and lines
        /// replace its body; null or empty rows are dropped, and an empty result becomes null.
        /// </summary>
        public jcFunction(jcFunction f, List<jcLocal> locals, List<string[]> lines)
        {
            this.Constant = f.Constant;
            this.Name = f.Name;
            this.Parameters = f.Parameters;
            this.ReturnType = f.ReturnType;

            this.Locals = null;
            if (locals != null && locals.Count > 0)
                this.Locals = locals.ToArray();

            if (lines == null)
                this.Code = null;
            else
            {
                List<jcLine> listCode = new List<jcLine>();
                foreach (string[] code in lines)
                {
                    if (code != null && code.Length > 0)
                        listCode.Add(new jcLine(code));
                }
                if (listCode.Count > 0)
                    this.Code = listCode.ToArray();
                else
                    this.Code = null;
            }
        }

        /// <summary>
        /// Minimal function named n that takes nothing, returns nothing and has no locals or body.
        /// </summary>
        public jcFunction(string n)
        {
            this.Constant = false;
            this.Name = n;
            this.Parameters = null;
            this.ReturnType = "nothing";

            this.Locals = null;
            this.Code = null;
        }

        /// <summary>
        /// Parses lines as collected by jcCode: lines[0] is the header, then consecutive local
        /// lines, then body lines, with the last line (endfunction) left out.
        /// </summary>
        public jcFunction(jcCode c, jcLine[] lines)
        {
            string[] words = lines[0].Words;
            int i = 0;

            //constant
            if (words[i] == jcCode.CONSTANT)
            {
                this.Constant = true;
                ++i;
            }

            //function
            if (words[i] != jcCode.FUNCTION)
                throw new ArgumentException("is not valid function-code");
            ++i;

            //Name
            this.Name = words[i];
            ++i;

            //takes
            if (words[i] != jcCode.TAKES)
                throw new ArgumentException("is not valid function-code");
            ++i;

            //parameter
            List<string> parameter = new List<string>();
            List<jcParameter> lParameter = new List<jcParameter>();
            // Words up to returns are grouped at each comma token; a group of exactly two words
            // (type, name) becomes a parameter, so takes nothing, a one-word group, adds none. The
            // header must contain returns, as the loop has no other stop. Example: takes integer a
            // , real b returns gives (integer, a) and (real, b).
            while (words[i] != jcCode.RETURNS)
            {
                if (words[i] == ",")
                {
                    if (parameter.Count == 2)
                        lParameter.Add(new jcParameter(parameter[0], parameter[1]));
                    parameter.Clear();
                }
                else
                    parameter.Add(words[i]);
                ++i;
            }
            // Closes the last group, which has no trailing comma.
            if (parameter.Count == 2)
                lParameter.Add(new jcParameter(parameter[0], parameter[1]));
            if (lParameter.Count > 0)
                this.Parameters = lParameter.ToArray();
            ++i;

            // The word after returns is the return type; i is then reset to 1 so the next loops
            // start at the line after the header.
            this.ReturnType = words[i];
            i = 1;

            List<jcLocal> lLocal = new List<jcLocal>();
            // Locals must come first: the first line not starting with local ends the
            // declarations, and everything from there on is body.
            for (; i < lines.Length; ++i)
            {
                words = lines[i].Words;
                if (words[0] != jcCode.LOCAL)
                    break;
                lLocal.Add(new jcLocal(lines[i]));
            }
            if (lLocal.Count > 0)
                this.Locals = lLocal.ToArray();
            else
                this.Locals = null;

            List<jcLine> lCode = new List<jcLine>();
            // Stops before the last line, which is the endfunction line appended by jcCode.
            for (; i < lines.Length - 1; ++i)
                lCode.Add(lines[i]);
            if (lCode.Count > 0)
                this.Code = lCode.ToArray();
            else
                this.Code = null;
        }

        /// <summary>
        /// Debug text; each section starts from the placeholder &lt;null&gt;, which stays when that
        /// part is null and is cut off together with the first separator otherwise.
        /// </summary>
        public override string ToString()
        {
            string s_Name = "<null>";
            string s_Parameters = "<null>";
            string s_Locals = "<null>";
            string s_Code = "<null>";

            int i;

            if (this.Name != null)
                s_Name = this.Name;

            if (this.Parameters != null)
            {
                for (i = 0; i < this.Parameters.Length; ++i)
                    s_Parameters = s_Parameters + ", " + this.Parameters[i].ToString();
                // 8 is the length of <null> plus the leading comma and space.
                s_Parameters = s_Parameters.Substring(8);
            }

            if (this.Locals != null)
            {
                for (i = 0; i < this.Locals.Length; ++i)
                    s_Locals = s_Locals + Environment.NewLine + this.Locals[i].ToString();
                s_Locals = s_Locals.Substring(7);
            }

            if (this.Code != null)
            {
                for (i = 0; i < this.Code.Length; ++i)
                    s_Code = s_Code + Environment.NewLine + this.Code[i].ToString();
                s_Code = s_Code.Substring(7);
            }

            return "Name: " + s_Name + Environment.NewLine + "Constant: " + this.Constant + Environment.NewLine + "Parameters: " + Environment.NewLine + s_Parameters + Environment.NewLine + "Locals:" + Environment.NewLine + s_Locals + Environment.NewLine + "Code:" + s_Code;
        }

        /// <summary>
        /// Useless means no body lines and no local whose initial value contains a parenthesis or
        /// comma, the tokens a call would bring, so dropping the function loses no call. Example:
        /// only local integer x = 5 gives true; local unit u = Foo ( 1 ) gives false. Any body line
        /// at all gives false.
        /// </summary>
        public bool IsUseless()
        {
            if (this.Code != null)
            {
                if (this.Code.Length <= 0)
                {
                    if (this.Locals != null)
                    {
                        if (this.Locals.Length > 0)
                        {
                            for (int i = 0; i < this.Locals.Length; ++i)
                            {
                                if (this.Locals[i].Default != null && this.Locals[i].Default.Length > 0)
                                {
                                    for (int j = 0; j < this.Locals[i].Default.Length; ++j)
                                    {
                                        if (this.Locals[i].Default[j] == "(" || this.Locals[i].Default[j] == ")" || this.Locals[i].Default[j] == ",")
                                            return false;
                                    }
                                }
                            }
                            return true;
                        }
                        return true;
                    }
                    return true;
                }
                return false;
            }
            else
            {
                if (this.Locals != null)
                {
                    if (this.Locals.Length > 0)
                    {
                        for (int i = 0; i < this.Locals.Length; ++i)
                        {
                            if (this.Locals[i].Default != null && this.Locals[i].Default.Length > 0)
                            {
                                for (int j = 0; j < this.Locals[i].Default.Length; ++j)
                                {
                                    if (this.Locals[i].Default[j] == "(" || this.Locals[i].Default[j] == ")" || this.Locals[i].Default[j] == ",")
                                        return false;
                                }
                            }
                        }
                        return true;
                    }
                    return true;
                }
                return true;
            }
        }
        /// <summary>
        /// Looks for the name as a whole token in every global's initial value and, for every other
        /// function, in its locals' initial values and body words. A body token equal to the name
        /// wrapped in double quotes also counts, so a name passed as a string literal keeps the
        /// function. References a function makes to itself are skipped, so recursion alone does not
        /// make it used.
        /// </summary>
        public bool IsUsed(Dictionary<string, jcGlobal>.ValueCollection gc, Dictionary<string, jcFunction>.ValueCollection fc)
        {
            foreach (jcGlobal g in gc)
            {
                if (g.Default != null && g.Default.Length > 0)
                {
                    for (int i = 0; i < g.Default.Length; ++i)
                    {
                        if (g.Default[i] == this.Name)
                            return true;
                    }
                }
            }

            foreach (jcFunction f in fc)
            {
                // Reference comparison: skips only this very object.
                if (f != this)
                {
                    if (f.Locals != null && f.Locals.Length > 0)
                    {
                        for (int i = 0; i < f.Locals.Length; ++i)
                        {
                            if (f.Locals[i].Default != null && f.Locals[i].Default.Length > 0)
                            {
                                for (int j = 0; j < f.Locals[i].Default.Length; ++j)
                                {
                                    if (f.Locals[i].Default[j] == this.Name)
                                        return true;
                                }
                            }
                        }
                    }

                    if (f.Code != null && f.Code.Length > 0)
                    {
                        for (int i = 0; i < f.Code.Length; ++i)
                        {
                            if (f.Code[i].Words != null && f.Code[i].Words.Length > 0)
                            {
                                for (int j = 0; j < f.Code[i].Words.Length; ++j)
                                {
                                    if (f.Code[i].Words[j] == this.Name || f.Code[i].Words[j] == "\"" + this.Name + "\"")
                                        return true;
                                }
                            }
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// One declared parameter, as the type and name tokens from the header.
        /// </summary>
        public class jcParameter
        {
            public readonly string Type;
            public readonly string Name;

            public jcParameter(string t, string n)
            {
                this.Type = t;
                this.Name = n;
            }

            public override string ToString()
            {
                string s_Type = "<null>";
                string s_Name = "<null>";

                if (this.Type != null)
                    s_Type = this.Type;
                if (this.Name != null)
                    s_Name = this.Name;

                return "Type: " + s_Type + "; Name: " + s_Name;
            }
        }

        /// <summary>
        /// One local declaration; Default holds the tokens after =, or null for arrays and for
        /// locals without an initial value.
        /// </summary>
        public class jcLocal
        {
            public readonly string Type;
            public readonly bool Array;
            public readonly string Name;
            public readonly string[] Default;

            public jcLocal(string t, bool a, string n, string[] d)
            {
                this.Type = t;
                this.Array = a;
                this.Name = n;
                this.Default = d;
            }

            /// <summary>
            /// Shares the Default array with l rather than copying it.
            /// </summary>
            public jcLocal(jcLocal l)
            {
                this.Type = l.Type;
                this.Array = l.Array;
                this.Name = l.Name;
                this.Default = l.Default;
            }
            /// <summary>
            /// Expects local type name [= value ...] or local type array name; index 3 is taken as
            /// = without checking it, and the initial value starts at index 4. Example: local
            /// integer x = 5 gives Type integer, Name x, Default [5].
            /// </summary>
            public jcLocal(jcLine l)
            {
                string[] words = l.Words;

                //local
                if (words[0] != jcCode.LOCAL)
                    throw new ArgumentException("is not valid-local-code");

                //Type
                this.Type = words[1];

                //array
                if (words[2] == jcCode.ARRAY)
                {
                    this.Array = true;
                    this.Name = words[3];
                    this.Default = null;
                }
                else
                {
                    //Name
                    this.Name = words[2];

                    //Default
                    if (words.Length > 4)
                    {
                        List<string> def = new List<string>();
                        for (int i = 4; i < words.Length; ++i)
                            def.Add(words[i]);
                        if (def.Count > 0)
                            this.Default = def.ToArray();
                        else
                            this.Default = null;
                    }
                    else
                        this.Default = null;
                }
            }

            public override string ToString()
            {
                string s_Type = "<null>";
                string s_Name = "<null>";
                string s_Default = "<null>";

                if (this.Type != null)
                    s_Type = this.Type;
                if (this.Name != null)
                    s_Name = this.Name;
                if (this.Default != null)
                {
                    for (int i = 0; i < this.Default.Length; ++i)
                        s_Default = s_Default + " " + this.Default[i];
                    // 7 is the length of <null> plus one space.
                    s_Default = s_Default.Substring(7);
                }

                return "Type: " + s_Type + "; Array: " + this.Array + "; Name: " + s_Name + "; Default: " + s_Default;
            }
        }
    }
}
