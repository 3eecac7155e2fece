/*
 * Runs the resizer program end to end through its assembly entry point, with the console swapped
 * out so the printed status line can be compared. Each test checks the size or pixels of the PPM
 * files it writes. xUnit builds a new instance for each test, so every test gets its own temporary
 * directory, which Dispose removes. The helpers write input images into that directory with
 * Ppm.Write and use its returned path as a program argument, and Output reads the results back.
 */
using System;
using System.IO;
using Xunit;

namespace tests
{
    // The tests of this class run one after another, since each one redirects the console.
    public sealed class ProgramTests : IDisposable
    {
        /// <summary>
        /// Byte triples compare directly with the pixels that the Ppm indexer returns.
        /// </summary>
        private static readonly (byte, byte, byte) Red = (255, 0, 0);
        private static readonly (byte, byte, byte) Black = (0, 0, 0);
        private static readonly (byte, byte, byte) White = (255, 255, 255);

        /// <summary>
        /// Every input, output and list file of a test lives here, so tests never see each other's
        /// files.
        /// </summary>
        private readonly string _dir = Directory.CreateTempSubdirectory("resizer").FullName;

        public void Dispose() => Directory.Delete(_dir, true);

        /// <summary>
        /// Every path a test passes to the program or checks afterwards is built here.
        /// </summary>
        private string PathOf(string name) => Path.Combine(_dir, name);

        // An 8 by 4 image, wider than high.
        private string Wide(string name) => Ppm.Write(PathOf(name), 8, 4, (x, y) => ((byte)(x * 30), (byte)(y * 60), 128));

        // Red in the top left corner, black elsewhere.
        private string Corner(int width, int height) => Ppm.Write(PathOf("corner.ppm"), width, height, (x, y) => x == 0 && y == 0 ? Red : Black);

        // Runs the program as its start runs it, and returns the status line that it prints.
        private static string Run(params string[] args)
        {
            var output = new StringWriter();
            TextWriter console = Console.Out;
            // Console.Out is process-wide; the finally block restores it even when Invoke throws,
            // so later output is not captured into this writer.
            Console.SetOut(output);
            try
            {
                // The args array is wrapped in an object array so that it reaches the entry point
                // as its single string[] parameter.
                typeof(resizer.Program).Assembly.EntryPoint.Invoke(null, new object[] { args });
            }
            finally
            {
                Console.SetOut(console);
            }

            // Trim drops the newline that ends the status line.
            return output.ToString().Trim();
        }

        private Ppm Output(string name) => Ppm.Read(PathOf(name));

        [Fact]
        public void Tex_ByPairs_ScalesToTheHeight_ThenForcesASquare()
        {
            // After the two numbers, the remaining arguments are read as input and output pairs;
            // each 8×4 input comes out 4×4.
            Assert.Equal("DONE", Run("tex", "2", "4", Wide("a.ppm"), PathOf("a.out.ppm"), Wide("b.ppm"), PathOf("b.out.ppm")));
            Assert.Equal((4, 4), (Output("a.out.ppm").Width, Output("a.out.ppm").Height));
            Assert.Equal((4, 4), (Output("b.out.ppm").Width, Output("b.out.ppm").Height));
        }

        [Fact]
        public void Tex_ByListFile()
        {
            // A list file line holds an input path and an output path joined by one bar.
            File.WriteAllText(PathOf("list.txt"), Wide("a.ppm") + "|" + PathOf("out.ppm") + "\n");
            Assert.Equal("DONE", Run("tex", "2", "3", PathOf("list.txt")));
            Assert.Equal((3, 3), (Output("out.ppm").Width, Output("out.ppm").Height));
        }

        [Fact]
        public void Export_ScalesToTheHeight_KeepingTheAspectRatio()
        {
            // Commands match case-insensitively.
            Assert.Equal("DONE", Run("Export", "2", Wide("a.ppm"), PathOf("out.ppm")));
            // An 8×4 image scaled to a height of 2 keeps its 2:1 ratio and comes out 4×2.
            Assert.Equal((4, 2), (Output("out.ppm").Width, Output("out.ppm").Height));
        }

        [Fact]
        public void Thumb_FitsInsideTheSquare()
        {
            Assert.Equal("DONE", Run("thumb", "4", Wide("a.ppm"), PathOf("out.ppm")));
            // 8×4 fits inside a 4×4 square as 4×2.
            Assert.Equal((4, 2), (Output("out.ppm").Width, Output("out.ppm").Height));
        }

        [Fact]
        public void Single_ResizesToTheExactSize()
        {
            // Unlike tex and export, single takes the paths first and the width and height after
            // them.
            Assert.Equal("DONE", Run("single", Wide("a.ppm"), PathOf("out.ppm"), "3", "5"));
            Assert.Equal((3, 5), (Output("out.ppm").Width, Output("out.ppm").Height));
        }

        [Fact]
        public void Flip_MovesTheTopRowToTheBottom()
        {
            // The red pixel starts at (0, 0) and ends at (0, 1), the bottom-left corner of a 2×2
            // image.
            Assert.Equal("DONE", Run("flip", Corner(2, 2), PathOf("out.ppm"), "2", "2"));
            Ppm image = Output("out.ppm");
            Assert.Equal(Black, image[0, 0]);
            Assert.Equal(Red, image[0, 1]);
        }

        [Fact]
        public void Rotate_TurnsByHalfATurn_AfterTheResize()
        {
            // A half turn maps (x, y) to (width−1−x, height−1−y), so in a 3×2 image red moves from
            // (0, 0) to (2, 1).
            Assert.Equal("DONE", Run("rotate", Corner(3, 2), PathOf("out.ppm"), "3", "2"));
            Ppm image = Output("out.ppm");
            Assert.Equal((3, 2), (image.Width, image.Height));
            Assert.Equal(Black, image[0, 0]);
            Assert.Equal(Red, image[2, 1]);
        }

        [Fact]
        public void Point_KeepsHardEdges()
        {
            string input = Ppm.Write(PathOf("checker.ppm"), 2, 2, (x, y) => x == y ? White : Black);
            // Each source pixel becomes a 2×2 block, so output (x, y) takes the colour of source
            // (x/2, y/2). For example, (1, 0) is white and (2, 1) is black.
            Assert.Equal("DONE", Run("point", input, PathOf("out.ppm"), "4", "4"));
            Ppm image = Output("out.ppm");
            for (int y = 0; y < 4; y++)
            {
                for (int x = 0; x < 4; x++)
                    Assert.Equal(x / 2 == y / 2 ? White : Black, image[x, y]);
            }
        }

        [Fact]
        public void StatusLines()
        {
            Assert.Equal("MISSING_ARGS", Run());
            // An unknown command and a tex call with no files both give INVALID_COMMAND.
            Assert.Equal("INVALID_COMMAND", Run("resize", "2", Wide("a.ppm"), PathOf("out.ppm")));
            Assert.Equal("INVALID_COMMAND", Run("tex", "2", "4"));
            // A file argument that does not exist gives NO_FILES rather than an exception.
            Assert.Equal("NO_FILES", Run("export", "2", PathOf("missing.txt")));

            string missing = Run("single", PathOf("missing.ppm"), PathOf("out.ppm"), "2", "2");
            // The exception line names the file that could not be read.
            Assert.StartsWith("EXCEPTION:", missing);
            Assert.Contains("missing.ppm", missing);
            Assert.StartsWith("EXCEPTION:", Run("single", Wide("a.ppm"), PathOf("out.ppm"), "two", "2"));
            // A size that fails to parse stops the run before any output is written.
            Assert.False(File.Exists(PathOf("out.ppm")));
        }

        [Fact]
        public void ListFile_SkipsLinesWithoutOneBar_KeepsTheLastOutput_AndIsDeleted()
        {
            string input = Wide("a.ppm");
            // The second line has no bar and the fourth has two, so the program uses only the
            // first and third lines.
            File.WriteAllLines(PathOf("list.txt"), new[]
            {
                input + "|" + PathOf("first.ppm"),
                "no bar",
                input + "|" + PathOf("last.ppm"),
                input + "|" + PathOf("bar.ppm") + "|" + PathOf("twice.ppm"),
            });

            Assert.Equal("DONE", Run("export", "2", PathOf("list.txt")));
            Assert.True(File.Exists(PathOf("last.ppm")));
            // Of the usable lines, only the output of the last one exists afterwards.
            Assert.False(File.Exists(PathOf("first.ppm")));
            Assert.False(File.Exists(PathOf("bar.ppm")));
            Assert.False(File.Exists(PathOf("list.txt")));
        }
    }
}
