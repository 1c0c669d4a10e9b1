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
            r.Read("..\\..\\..\\dwg\\bz.dwg");
            r.Export("C:\\dev\\git\\IBPEngine\\examples\\model\\p2d\\");
            r.UnInitOda();
        }

    }
}
