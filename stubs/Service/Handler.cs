// Base of the stand-in routes. Each handler file stands in for one of the program's outside
// services; Program registers every Handler subclass in this assembly, so a later route is one
// more file in this folder.
using System.Collections.Generic;

namespace StandInService
{
    public abstract class Handler
    {
        /// <summary>
        /// The state folder, kept across restarts.
        /// </summary>
        public Store Store { get; set; }

        /// <summary>
        /// The addresses answered, as the program has them (the port is not compared; a URL ending
        /// in '/' takes every path under it).
        /// </summary>
        public abstract IEnumerable<string> Urls { get; }

        public abstract Reply Answer(Request req);
    }
}
