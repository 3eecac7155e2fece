/*
 * Command-line image tool built on Magick.NET. The first argument picks a mode, and the remaining
 * arguments give sizes and either a config file path or inline input/output path pairs. Each run
 * prints one status token to standard output: DONE, MISSING_ARGS, NO_FILES, INVALID_COMMAND, or
 * EXCEPTION: followed by the message. The batch modes tex, export and thumb gather their pairs
 * through ReadConfigFile or GetFiles and process them in turn. An exception stops the run partway,
 * so files already written stay on disk.
 */
using System;
using System.IO;
using System.Collections.Generic;
using ImageMagick;

namespace resizer
{
    class Program
    {
        static void Main(String[] args)
        {
            try
            {
                if (args.Length == 0)
                {
                    Write("MISSING_ARGS");
                    return;
                }

                // Lowercasing makes mode matching case-insensitive. A known mode given too few
                // arguments falls through to INVALID_COMMAND.
                string command = args[0].ToLower();

                // RESIZING COMMAND

                if (command == "tex" && args.Length >= 4)
                {
                    // TARGET RESOLUTION
                    int res = Convert.ToInt32(args[1]);

                    // TARGET PIXEL RESOLUTION
                    int pixres = Convert.ToInt32(args[2]);

                    var files = new Dictionary<string, string>(); // input path, output path

                    // Exactly four arguments means args[3] is a config path; more means pairs
                    // start at index 3. With five arguments, GetFiles reads (5-3)/2 = 1 pair.
                    if (args.Length == 4)
                        files = ReadConfigFile(args[3]); // config path
                    else
                        files = GetFiles(args, 3); // load file pairs

                    // Only a missing config file yields null. An empty pair set still prints DONE.
                    if (files == null)
                    {
                        Write("NO_FILES");
                        return;
                    }

                    foreach (string input in files.Keys)
                    {
                        string output = files[input];

                        using var image = new MagickImage(input);
                        // Width 0 scales to height res and keeps the aspect ratio, using the
                        // default filter because Point is set only afterwards. For example, a
                        // 1024x512 input with res 16 becomes 32x16, then is stretched to pixres x
                        // pixres with nearest-pixel sampling.
                        image.Resize(0, res);

                        image.FilterType = FilterType.Point;

                        var size = new MagickGeometry(pixres, pixres);
                        size.IgnoreAspectRatio = true;

                        image.Resize(size);

                        image.Write(output);
                    }

                    Write("DONE");
                }

                // EXPORTING / MOVE COMMAND

                else if (command == "export" && args.Length >= 3)
                {
                    // TARGET RESOLUTION
                    int res = Convert.ToInt32(args[1]);

                    var files = new Dictionary<string, string>(); // input path, output path

                    if (args.Length == 3)
                        files = ReadConfigFile(args[2]); // config path
                    else
                        files = GetFiles(args, 2); // load file pairs

                    if (files == null)
                    {
                        Write("NO_FILES");
                        return;
                    }

                    foreach (string input in files.Keys)
                    {
                        string output = files[input];

                        using var image = new MagickImage(input);
                        // Only the height is fixed, so a 1000x500 input with res 250 becomes
                        // 500x250.
                        image.Resize(0, res);

                        image.Write(output);
                    }

                    Write("DONE");
                }

                // THUMBNAIL COMMAND

                else if (command == "thumb" && args.Length >= 3)
                {
                    // TARGET RESOLUTION
                    int res = Convert.ToInt32(args[1]);

                    var files = new Dictionary<string, string>(); // input path, output path

                    if (args.Length == 3)
                        files = ReadConfigFile(args[2]); // config path
                    else
                        files = GetFiles(args, 2); // load file pairs

                    if (files == null)
                    {
                        Write("NO_FILES");
                        return;
                    }

                    foreach (string input in files.Keys)
                    {
                        string output = files[input];

                        using var image = new MagickImage(input);
                        // Without IgnoreAspectRatio the image fits inside a res-by-res box, so
                        // 800x400 with res 200 gives 200x100.
                        image.Resize(res, res);

                        image.Write(output);
                    }

                    Write("DONE");
                }

                // SINGLE IMAGE COMMAND

                else if ((command == "single" || command == "flip" || command == "rotate" || command == "point") && args.Length >= 5)
                {
                    string input = args[1];
                    string output = args[2];

                    int width = Convert.ToInt32(args[3]);
                    int height = Convert.ToInt32(args[4]);

                    var image = new MagickImage(input);

                    var geometry = new MagickGeometry(width, height);
                    // Ignoring the aspect ratio forces exactly width x height, so the image may
                    // stretch.
                    geometry.IgnoreAspectRatio = true;

                    // The point mode only changes the sampling filter to nearest-pixel; the size
                    // logic is the same as single.
                    if (command == "point")
                        image.FilterType = FilterType.Point;

                    image.Resize(geometry);

                    // Flipping happens after resizing and mirrors the image top to bottom.
                    if (command == "flip")
                        image.Flip();

                    if (command == "rotate")
                        image.Rotate(180.0);

                    image.Write(output);

                    Write("DONE");
                }

                // INVALID COMMAND

                else
                    Write("INVALID_COMMAND");
            }
            catch (Exception e)
            {
                Write("EXCEPTION:" + e.Message);
            }
        }

        /// <summary>
        /// Each line is trimmed and split on '|', and lines without exactly two fields are skipped.
        /// The fields themselves are not trimmed. A repeated input path keeps its last output. The
        /// config file is deleted after reading, so it can be used only once.
        /// </summary>
        private static Dictionary<string, string> ReadConfigFile(string config_file)
        {
            if (!File.Exists(config_file))
                return null;

            var files = new Dictionary<string, string>(); // input path, output path

            // READ CONFIG FILE

            foreach (string line in File.ReadAllLines(config_file))
            {
                string[] in_out = line.Trim().Split('|');

                if (in_out.Length == 2)
                {
                    if (files.ContainsKey(in_out[0]))
                        files[in_out[0]] = in_out[1];
                    else
                        files.Add(in_out[0], in_out[1]);
                }
            }

            File.Delete(config_file);

            return files;
        }

        private static Dictionary<string, string> GetFiles(string[] args, int from)
        {
            var files = new Dictionary<string, string>(); // input path, output path

            // i is the number of complete pairs; an odd trailing argument is ignored. For example,
            // seven arguments from index 3 give pairs (3,4) and (5,6).
            for (int i = (args.Length - from) / 2, j = 0; j < i; j++)
            {
                int index = from + j * 2;

                string input = args[index];
                string output = args[index + 1];

                // A repeated input keeps the output from its last pair.
                if (!files.ContainsKey(input))
                    files.Add(input, output);
                else
                    files[input] = output;
            }
            return files;
        }

        /// <summary>
        /// All status output goes through this one method as a single line.
        /// </summary>
        private static void Write(String text)
        {
            Console.WriteLine(text);
        }
    }
}
