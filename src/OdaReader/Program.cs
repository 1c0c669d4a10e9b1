namespace OdaReader
{ 
    internal class Program
    {
        /// <summary>
        /// ODA must be initialized before reading and uninitialized last.
        /// </summary>
        public static void Main(string[] arvg)
        {
            Reader r = new Reader();
            r.InitOda();
            // The drawing and the work path, when given, come from the arguments.
            r.Read(arvg.Length > 0 ? arvg[0] : "..\\..\\..\\dwg\\bz.dwg");
            r.Export(arvg.Length > 1 ? arvg[1] : "C:\\dev\\git\\IBPEngine\\examples\\model\\p2d\\");
            r.UnInitOda();
        }

    }
}
