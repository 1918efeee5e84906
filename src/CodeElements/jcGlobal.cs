/*
 * Represents one global declaration read from a line of the globals block, with its optional
 * constant and array markers and the tokens of its initial value. CanInline marks the globals the
 * optimizer may replace by their value wherever they appear, and IsUsed tells whether any other
 * global or any function refers to the name.
 */
namespace JassOptimizer.CodeElements
{
    using System;
    using System.Collections.Generic;

    internal class jcGlobal
    {
        public readonly bool Constant;
        public readonly string Type;
        public readonly bool Array;
        public readonly string Name;
        public readonly string[] Default;

        /// <summary>
        /// True only for a constant, non-array global whose initial value is a single token, so the
        /// name can be swapped for that one token. Example: constant integer MAX = 10 qualifies;
        /// constant real R = 1.0 * 2 has three tokens and does not.
        /// </summary>
        public bool CanInline
        {
            get 
            {
                if (this.Constant && !this.Array && this.Default != null)
                    return this.Default.Length == 1;
                return false;
            }
        }

        public jcGlobal(bool c, string t, bool a, string n, string[] d)
        {
            this.Constant = c;
            this.Type = t;
            this.Array = a;
            this.Name = n;
            this.Default = d;
        }

        /// <summary>
        /// Copy that keeps the same Default array.
        /// </summary>
        public jcGlobal(jcGlobal g)
        {
            this.Constant = g.Constant;
            this.Type = g.Type;
            this.Array = g.Array;
            this.Name = g.Name;
            this.Default = g.Default;
        }

        /// <summary>
        /// Reads [constant] type [array] name [= value ...] from the line's words.
        /// </summary>
        public jcGlobal(jcCode c, jcLine l)
        {
            string[] words = l.Words;
            int i = 0;

            //constant
            if (words[i] == jcCode.CONSTANT)
            {
                this.Constant = true;
                ++i;
            }

            //Type
            this.Type = words[i];
            ++i;

            //array
            if (words[i] == jcCode.ARRAY)
            {
                this.Array = true;
                ++i;
            }

            //globalname
            this.Name = words[i];
            // No words after the name means no initial value; words that do not begin with =, or
            // an = with nothing after it, also leave Default null.
            ++i;

            //defaults
            if (i == words.Length)
                this.Default = null;
            else
            {
                if (words[i] == "=")
                {
                    ++i;
                    List<string> defaults = new List<string>();
                    for (; i < words.Length; ++i)
                        defaults.Add(words[i]);
                    if (defaults.Count > 0)
                        this.Default = defaults.ToArray();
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
                s_Default = s_Default.Substring(7);
            }

            return "Type: " + s_Type + "; Constant: " + this.Constant + "; Array: " + this.Array + "; Name: " + s_Name + "; Default: " + s_Default + "; CanInline: " + this.CanInline;
        }

        /// <summary>
        /// Looks for the name as a whole token in the initial values of every other global and in
        /// every function's local initial values and body words. Unlike the function version it
        /// does not match quoted strings, and it skips no function.
        /// </summary>
        public bool IsUsed(Dictionary<string, jcGlobal>.ValueCollection gc, Dictionary<string, jcFunction>.ValueCollection fc)
        {
            foreach (jcGlobal g in gc)
            {
                // A global's own initial value cannot keep it alive.
                if (g != this)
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
            }

            foreach (jcFunction f in fc)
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
                                if (f.Code[i].Words[j] == this.Name)
                                    return true;
                            }
                        }
                    }
                }
            }

            return false;
        }
    }
}
