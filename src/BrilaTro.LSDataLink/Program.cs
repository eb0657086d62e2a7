using System;
using System.Linq;
using System.Windows.Forms;

namespace BrilaTro.LSDataLink
{
    static class Program
    {
        /// <summary>
        /// The laboratory build of the program; started with the argument "/labor".
        /// </summary>
        internal static bool IsLaborVersion { get; set; }

        [STAThread]
        static void Main(string[] args)
        {
            IsLaborVersion = args.Contains("/labor");
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new FormMain());
        }
    }
}
