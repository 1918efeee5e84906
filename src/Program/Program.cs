using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Text;

using JassOptimizer.CodeElements;

namespace JassOptimizer {
    class Program {
        private static string FullLine(string m, char fill) {
            int width = Console.LargestWindowWidth / 3 - 1;
            if (m.Length > width) {
                m = m.Substring(0, width);
            } else if (m.Length < width) {
                for (int i = m.Length; i < width; i++) {
                    m += fill;
                }
            }
            return m;
        }
        private static void WriteColored(ConsoleColor back, ConsoleColor fore, string[] msg, bool block) {
            ConsoleColor backcolorbackup = Console.BackgroundColor;
            ConsoleColor forecolorbackup = Console.ForegroundColor;
            Console.BackgroundColor = back;
            Console.ForegroundColor = fore;
            Console.WriteLine();
            string output = "";
            if (block) {
                if (!String.IsNullOrEmpty(output)) {
                    output += Environment.NewLine;
                }
                output = FullLine("_", '_');
            }
            for (int i = 0; i < msg.Length; i++) {
                if (!String.IsNullOrEmpty(output)) {
                    output += Environment.NewLine;
                }
                output += FullLine(msg[i], ' ');
            }
            if (block) {
                if (!String.IsNullOrEmpty(output)) {
                    output += Environment.NewLine;
                }
                output += FullLine("_", '_') + Environment.NewLine + FullLine(" ", ' ');
            }
            Console.WriteLine(output);
            Console.BackgroundColor = backcolorbackup;
            Console.ForegroundColor = forecolorbackup;
            Console.WriteLine();
        }
        static void Main(string[] args) {
            Console.Title = "JassOptimizer " + Assembly.GetExecutingAssembly().GetName().Version.ToString();
            string unoptimized = null;
            string inputName = null;
            long inputLength = 0;
            long outputLength = 0;
            while (unoptimized == null) {
                Console.WriteLine("Enter path or drop file to optimize:");
                Console.WriteLine();
                WriteColored(ConsoleColor.Red, ConsoleColor.White, new string [] { "ATTENTION: ONLY USE VALID CODE WITHOUT SYNTAX-ERRORS!!" }, false);
                Console.WriteLine();
                inputName = Console.ReadLine()?.Trim('"');
                if (Path.GetExtension(inputName) != ".j") {
                    Console.WriteLine("can't use file at path \"" + inputName + "\"");
                    Console.WriteLine("file is not an .j - file");
                    Console.WriteLine();
                    unoptimized = null;
                } else {
                    try {
                        unoptimized = File.ReadAllText(inputName, System.Text.Encoding.UTF8);
                        inputLength = new FileInfo(inputName).Length;
                        if (String.IsNullOrEmpty(unoptimized)) {
                            Console.WriteLine("can't use file at path \"" + inputName + "\"");
                            Console.WriteLine("the file is empty");
                            Console.WriteLine();
                            unoptimized = null;
                            continue;
                        }
                    } catch (System.Exception) {
                        Console.WriteLine("can't use file at path \"" + inputName + "\"");
                        Console.WriteLine("maybe insufficient authorization or file is no valid jass-script");
                        Console.WriteLine();
                        unoptimized = null;
                    }
                }
            }
            var stopwatch = new Stopwatch();
            long timeReadin = 0;
            long timeOptimize = 0;
            long timeGenerate = 0;
            stopwatch.Start();
            jcCode code;
            try {
                code = new jcCode(new jcParser(unoptimized));
            } catch (System.Exception) {
                Console.WriteLine("Found syntax error - please pass only valid files");
                Console.WriteLine();
                Console.WriteLine();
                Console.WriteLine("Press any key to exit");
                Console.ReadKey(true);
                return;
            }
            stopwatch.Stop();
            timeReadin = stopwatch.ElapsedMilliseconds;
            int charsIn = unoptimized.Length;
            stopwatch.Reset();
            stopwatch.Start();
            jcCodeOptimizer optimized;
            jcDesobjusificator desobjusificated;
            try {
                optimized = new jcCodeOptimizer(code);
                desobjusificated = new jcDesobjusificator(optimized.Globals, optimized.Functions);
            } catch (System.Exception e) {
                Console.WriteLine("Found error - please post the lines below:");
                Console.WriteLine("Step:");
                Console.WriteLine("Optimize Code");
                Console.WriteLine("Source:");
                Console.WriteLine(e.TargetSite.ToString());
                Console.WriteLine("Message:");
                Console.WriteLine(e.Message);
                Console.WriteLine();
                Console.WriteLine();
                Console.WriteLine("Press any key to exit");
                Console.ReadKey(true);
                return;
            }
            stopwatch.Stop();
            timeOptimize = stopwatch.ElapsedMilliseconds;
            stopwatch.Reset();
            stopwatch.Start();
            try {
                unoptimized = jcGenerator.Generate(desobjusificated.Globals, desobjusificated.Functions);
            } catch (System.Exception e) {
                Console.WriteLine("Found error - please post the lines below:");
                Console.WriteLine("Step:");
                Console.WriteLine("Generating Output-Code");
                Console.WriteLine("Source:");
                Console.WriteLine(e.TargetSite.ToString());
                Console.WriteLine("Message:");
                Console.WriteLine(e.Message);
                Console.WriteLine();
                Console.WriteLine();
                Console.WriteLine("Press any key to exit");
                Console.ReadKey(true);
                return;
            }
            stopwatch.Stop();
            timeGenerate = stopwatch.ElapsedMilliseconds;
            int charsOut = unoptimized.Length;
            string outputName = Path.Combine(Path.GetDirectoryName(inputName), Path.GetFileNameWithoutExtension(inputName) + "_optimized.j");
            try {
                File.WriteAllText(outputName, unoptimized, System.Text.Encoding.UTF8);
                outputLength = new FileInfo(outputName).Length;
            } catch (System.Exception) {
                Console.WriteLine("Can't write to \"" + outputName + "\"");
                Console.WriteLine();
                Console.WriteLine();
                Console.WriteLine("Press any key to exit");
                Console.ReadKey(true);
                return;
            }
            WriteColored(ConsoleColor.Red, ConsoleColor.White, new string[] { "Disclaimer:", "this software is contributed \"as it is\"", "the author is not responsible for any harm or damage caused by it", "IF YOU FIND ANY BUGS, PLEASE REPORT THEM" }, true);
            Console.WriteLine();
            Console.WriteLine("Time to read:            " + (timeReadin) + " ms");
            Console.WriteLine("Time to optimize:        " + (timeOptimize) + " ms");
            Console.WriteLine("Time to write:           " + (timeGenerate) + " ms");
            Console.WriteLine();
            Console.WriteLine("Unoptimized: " + (charsIn) + " chars");
            Console.WriteLine("Optimized:   " + (charsOut) + " chars");
            Console.WriteLine("Saved        " + (charsIn - charsOut) + " chars");
            Console.WriteLine();
            Console.WriteLine("Input:  \"" + inputName + "\"");
            Console.WriteLine("Output: \"" + outputName + "\"");
            Console.WriteLine();
            Console.WriteLine("Unoptimized: " + (inputLength) + " bytes");
            Console.WriteLine("Optimized:   " + (outputLength) + " bytes");
            Console.WriteLine("Saved        " + (inputLength - outputLength) + " bytes");
            Console.WriteLine();
            Console.WriteLine("please check the file afterwards with some jass - compiler");
            Console.WriteLine("if there are any new errors, please post both scripts and a list of all new errors");
            Console.WriteLine();
            Console.WriteLine("Press any key to Exit");
            Console.ReadKey(true);
        }
    }
}
