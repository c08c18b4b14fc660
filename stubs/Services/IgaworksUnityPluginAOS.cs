// Stands in for the IGAWorks attribution SDK's Android plugin: prints one line per call.
using System;

namespace IgaworksUnityAOS
{
    /// <summary>
    /// IGAWorks plugin entry.
    /// </summary>
    public class IgaworksUnityPluginAOS
    {
        public static void InitPlugin()
        {
            Console.WriteLine("[Igaworks] InitPlugin");
        }

        /// <summary>
        /// Application and session tracking.
        /// </summary>
        public static class Common
        {
            public static void startApplication()
            {
                Console.WriteLine("[Igaworks] startApplication");
            }

            public static void startSession()
            {
                Console.WriteLine("[Igaworks] startSession");
            }
        }
    }
}
