// Stand-in for the puzzle web service: started as `dotnet run --project stubs/PuzzleService
// [URL] [DATA-FOLDER]`, it serves on URL (default http://127.0.0.1:5080/) until Enter is pressed.
using System;
using System.IO;

namespace PuzzleService
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            var url = args.Length > 0 ? args[0] : "http://127.0.0.1:5080/";
            var data = args.Length > 1 ? args[1] : Path.Combine(AppContext.BaseDirectory, "data");
            using (var host = new PuzzleServiceHost(url, data))
            {
                host.Start();
                Console.WriteLine("Puzzle service stand-in on " + url + "; Enter stops it.");
                Console.ReadLine();
            }
        }
    }
}
