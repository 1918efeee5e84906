using System;
using System.Collections.Generic;
using System.Linq;
using JassOptimizer.CodeElements;
using Xunit;

namespace JassOptimizer.Tests {
    public class OptimizeTests {
        private static string Optimize(string script) {
            jcCodeOptimizer optimized = new jcCodeOptimizer(new jcCode(new jcParser(script)));
            jcDesobjusificator desobjusificated = new jcDesobjusificator(optimized.Globals, optimized.Functions);
            return jcGenerator.Generate(desobjusificated.Globals, desobjusificated.Functions).Replace(Environment.NewLine, "\n");
        }
        [Fact]
        public void DropsUnusedInlinesConstantsAndShortensNames() {
            string output = Optimize(@"globals
    constant integer MAX_UNITS = 12 // the most
    integer udg_Count = 0
    integer udg_count = 1
    real udg_Unused = 1.0
endglobals
function Unused takes nothing returns nothing
    call BJDebugMsg(""never"")
endfunction
function Add takes integer amount, integer max_units returns integer
    return amount * max_units
endfunction
function main takes nothing returns nothing
    set udg_Count = Add(udg_count, MAX_UNITS)
endfunction
");
            Assert.Matches(@"^globals
integer ([a-zA-Z]) = 0
integer ([a-zA-Z]) = 1
endglobals
function ([a-zA-Z]) takes integer amount, integer max_units returns integer
return amount \* max_units
endfunction
function main takes nothing returns nothing
set \1 = \3 \( \2 , 12 \)
endfunction
$", output);
        }
        [Fact]
        public void KeepsOnlyTheCallsInTheArgumentsOfADroppedCall() {
            string output = Optimize(@"globals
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
            Assert.EndsWith(@"
function main takes nothing returns nothing
call GetRandomInt ( 1 , 12 )
call GetRandomInt ( 0 , 1 )
call I2R ( GetRandomInt ( 2 , 3 ) )
endfunction
", output);
        }
        [Fact]
        public void RenamesNothingWhenNothingIsLeftToRename() {
            Assert.Equal(@"globals
endglobals
function main takes nothing returns nothing
call BJDebugMsg ( ""hi"" )
endfunction
", Optimize(@"globals
    integer udg_Unused = 0
endglobals
function main takes nothing returns nothing
    call BJDebugMsg(""hi"")
endfunction
"));
        }
        [Fact]
        public void KeepsTheNamesOfParametersAndMain() {
            string output = Optimize(@"globals
endglobals
function Kill takes unit u returns nothing
    call KillUnit(u)
endfunction
function Spawn takes nothing returns nothing
    local unit u = CreateUnit(Player(0), 'hfoo', 0.0, 0.0, 270.0)
    call Kill(u)
endfunction
function main takes nothing returns nothing
    call ExecuteFunc(""Spawn"")
    call ExecuteFunc(""main"")
endfunction
");
            Assert.Matches(@"^globals
endglobals
function ([a-zA-Z]) takes unit u returns nothing
call KillUnit \( u \)
endfunction
function ([a-zA-Z]) takes nothing returns nothing
local unit ([a-zA-Z]) = CreateUnit \( Player \( 0 \) , 'hfoo' , 0.0 , 0.0 , 270.0 \)
call \1 \( \3 \)
endfunction
function main takes nothing returns nothing
call ExecuteFunc \( ""\2"" \)
call ExecuteFunc \( ""main"" \)
endfunction
$", output);
        }
        [Fact]
        public void NewNamesAreNoKeywordsNorParameters() {
            Dictionary<string, jcGlobal> globals = new Dictionary<string, jcGlobal>();
            for (int t = 0; t < 2699; t++) {
                globals.Add("udg_G" + t, new jcGlobal(false, "integer", false, "udg_G" + t, null));
            }
            Dictionary<string, jcFunction> functions = new Dictionary<string, jcFunction>();
            functions.Add("F", new jcFunction(false, "F", new[] { new jcFunction.jcParameter("integer", "ab") }, "nothing", null, (string[][])null));
            jcDesobjusificator desobjusificated = new jcDesobjusificator(globals, functions);
            List<string> names = desobjusificated.Globals.Keys.Concat(desobjusificated.Functions.Keys).ToList();
            Assert.Equal(2700, names.Count);
            Assert.All(names, name => Assert.Equal(2, name.Length));
            Assert.DoesNotContain("if", names);
            Assert.DoesNotContain("or", names);
            Assert.DoesNotContain("ab", names);
        }
        [Fact]
        public void OldShortNamesMakeTheNewNamesLonger() {
            Dictionary<string, jcGlobal> globals = new Dictionary<string, jcGlobal>();
            foreach (char c in "abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRS") {
                globals.Add(c.ToString(), new jcGlobal(false, "integer", false, c.ToString(), null));
            }
            jcDesobjusificator desobjusificated = new jcDesobjusificator(globals, new Dictionary<string, jcFunction>());
            Assert.Equal(45, desobjusificated.Globals.Count);
            Assert.All(desobjusificated.Globals.Keys, name => Assert.Equal(2, name.Length));
        }
    }
}
