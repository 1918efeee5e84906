using Xunit;

namespace JassOptimizer.Tests {
    public class ParserTests {
        private static string[] Split(string line) {
            return new jcLine(line, 1).Words;
        }
        [Fact]
        public void SplitsPunctuationAndOperatorsIntoWords() {
            Assert.Equal(new[] { "set", "udg_X", "[", "1", "]", "=", "a", "+", "b", "*", "c", "-", "d", "/", "e" }, Split("set udg_X[1]=a+b*c-d/e"));
            Assert.Equal(new[] { "call", "f", "(", "x", ",", "y", ")" }, Split("call   f(x,y)"));
            Assert.Equal(new[] { "if", "a", "==", "b", "or", "a", "!=", "c", "or", "a", "<=", "d", "or", "a", ">=", "e", "or", "a", "<", "f", "or", "a", ">", "g", "then" },
                Split("if a==b or a!=c or a<=d or a>=e or a<f or a>g then"));
        }
        [Fact]
        public void KeepsLiteralsWhole() {
            Assert.Equal(new[] { "call", "f", "(", "\"a \\\"b(c)\\\" d\"", ",", "'hfoo'", ",", "1.5", ",", ".5", ",", "$FF", ",", "0x1F", ")" },
                Split("call f(\"a \\\"b(c)\\\" d\",'hfoo',1.5,.5,$FF,0x1F)"));
            Assert.Equal(new[] { "ExecuteFunc", "(", "\"Spawn\"", ")" }, Split("ExecuteFunc(\"Spawn\")"));
        }
        [Fact]
        public void KeepsTheLastLineWithoutNewlineAndDropsComments() {
            jcLine[] lines = new jcParser("globals // start\n\n  // note\nstring s = \"http://x\" + \"//\" // url\nendglobals").Lines;
            Assert.Equal(3, lines.Length);
            Assert.Equal(new[] { "globals" }, lines[0].Words);
            Assert.Equal(new[] { "string", "s", "=", "\"http://x\"", "+", "\"//\"" }, lines[1].Words);
            Assert.Equal(new[] { "endglobals" }, lines[2].Words);
        }
    }
}
