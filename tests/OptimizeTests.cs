using System;
using JassOptimizer.CodeElements;
using Xunit;

namespace JassOptimizer.Tests {
    public class OptimizeTests {
        private static string[] Optimize(string script) {
            jcCodeOptimizer optimized = new jcCodeOptimizer(new jcCode(new jcParser(script)));
            return jcGenerator.Generate(optimized.Globals, optimized.Functions).Split(Environment.NewLine);
        }
        [Fact]
        public void DropsUnusedAndInlinesConstants() {
            string[] output = Optimize(@"globals
    constant integer MAX_UNITS = 12 // the most
    integer udg_Count = 0
    real udg_Unused = 1.0
endglobals
function Unused takes nothing returns nothing
    call BJDebugMsg(""never"")
endfunction
function main takes nothing returns nothing
    set udg_Count = udg_Count + MAX_UNITS
endfunction
");
            Assert.Equal(new[] {
                "globals",
                "integer udg_Count = 0",
                "endglobals",
                "function main takes nothing returns nothing",
                "set udg_Count = udg_Count + 12",
                "endfunction",
                ""
            }, output);
        }
    }
}
