namespace OdaReader
{ 
    internal class Program
    {
        /// <summary>
        /// ODA must be initialized before reading and uninitialized last.
        /// </summary>
        public static void Main(string[] args)
        {
            Reader r = new Reader();
            r.InitOda();
            // The drawing and the work path, when given, come from the arguments.
            r.Read(args.Length > 0 ? args[0] : "..\\..\\..\\dwg\\bz.dwg");
            r.Export(args.Length > 1 ? args[1] : "C:\\dev\\git\\IBPEngine\\examples\\model\\p2d\\");
            r.UnInitOda();
        }

    }
}
