// Stand-in for the CefGlue browser (Xilium.CefGlue.Demo.WinForms.exe), a host program that is not
// rebuilt here: it prints each argument it got on its own line and exits.
using System;

namespace Xilium.CefGlue.Demo.WinForms
{
    static class Program
    {
        static void Main(string[] args)
        {
            foreach (string arg in args)
            {
                Console.WriteLine(arg);
            }
        }
    }
}
