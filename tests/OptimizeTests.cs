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
function Add takes integer amount, integer times returns integer
    return amount * times
endfunction
function main takes nothing returns nothing
    set udg_Count = Add(udg_Count, MAX_UNITS)
endfunction
");
            Assert.Equal(new[] {
                "globals",
                "integer udg_Count = 0",
                "endglobals",
                "function Add takes integer amount, integer times returns integer",
                "return amount * times",
                "endfunction",
                "function main takes nothing returns nothing",
                "set udg_Count = Add ( udg_Count , 12 )",
                "endfunction",
                ""
            }, output);
        }
        [Fact]
        public void KeepsOnlyTheCallsInTheArgumentsOfADroppedCall() {
            string[] output = Optimize(@"globals
    constant integer MAX_UNITS = 12
    integer udg_Count = 0
endglobals
function DoNothing takes integer a, real b returns nothing
endfunction
function main takes nothing returns nothing
    call DoNothing(GetRandomInt(1, MAX_UNITS), 2.0)
    call DoNothing(5, 2.0)
    call DoNothing(udg_Count + GetRandomInt(0, 1), I2R(GetRandomInt(2, 3)))
endfunction
");
            Assert.Equal(new[] {
                "function main takes nothing returns nothing",
                "call GetRandomInt ( 1 , 12 )",
                "call GetRandomInt ( 0 , 1 )",
                "call I2R ( GetRandomInt ( 2 , 3 ) )",
                "endfunction",
                ""
            }, output[3..]);
        }
    }
}
