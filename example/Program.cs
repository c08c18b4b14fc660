using System;
using System.IO;
using UnityEngine;

namespace Example
{
    /// <summary>
    /// The host program: Example &lt;script&gt; &lt;save folder&gt; [language] [--promotion] [--days-ahead N].
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length < 2)
            {
                Console.Error.WriteLine("usage: Example <script> <save folder> [language] [--promotion] [--days-ahead N]");
                return 2;
            }
            var language = SystemLanguage.English;
            var promotion = false;
            for (var i = 2; i < args.Length; i++)
            {
                if (args[i] == "--promotion")
                {
                    promotion = true;
                }
                else if (args[i] == "--days-ahead")
                {
                    // The local time server (our replacement for NICT) answers this machine's time plus N days.
                    NictServer.DaysAhead = int.Parse(args[++i]);
                }
                else
                {
                    language = (SystemLanguage)Enum.Parse(typeof(SystemLanguage), args[i], true);
                }
            }
            var runner = new Runner();
            runner.Boot(args[1], language, promotion);
            runner.Run(File.ReadAllLines(args[0]));
            return 0;
        }
    }
}
