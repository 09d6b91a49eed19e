// Does the CAD host's part: calls the add-in on a drawing and prints what came back.
using System;
using FENTEBEX;

namespace Host
{
    public static class Program
    {
        /// <summary>
        /// Exit code 2 means bad usage: not exactly two arguments, or a command other than these
        /// three. Otherwise 0 once the call returns.
        /// </summary>
        public static int Main(string[] args)
        {
            if (args.Length != 2)
            {
                Console.WriteLine("usage: Host.exe SetPdmCard|SetPdmCard2|GetFileStatus <drawing>");
                return 2;
            }
            string drawing = System.IO.Path.GetFullPath(args[1]);
            if (args[0] == "SetPdmCard")
                Console.WriteLine(Yixipdm.SetPdmCard(drawing));
            else if (args[0] == "SetPdmCard2")
                Console.WriteLine(((BelroVanInterface)new Yixipdm()).SetPdmCard2(drawing));
            else if (args[0] == "GetFileStatus")
                Console.WriteLine(new Yixipdm().GetFileStatus(drawing));
            else
                return 2;
            return 0;
        }
    }
}
