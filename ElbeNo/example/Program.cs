using System;
using ElbeNo;

namespace ElbeNoExample
{
    /// <summary>
    /// Checks each argument with the content filter, using the list files in config\ beside
    /// this program.
    /// </summary>
    class Program
    {
        static void Main(String[] args)
        {
            ContentFilter filter = new ContentFilter();

            foreach (String text in args)
            {
                if (filter.CheckContents(text))
                {
                    Console.WriteLine("\"" + text + "\": clean");
                }
                else
                {
                    Console.WriteLine("\"" + text + "\": blocked terms: " + String.Join(", ", filter.FoundBlockedTerms.ToArray()));
                }

                Console.WriteLine("\"" + text + "\": " + (filter.blockedSite(text) ? "blocked site" : "not a blocked site"));
            }
        }
    }
}
