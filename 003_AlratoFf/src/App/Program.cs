using System;
using System.Reflection;
using System.Windows.Forms;
using Alrato.Ff.App.Logic;

namespace Alrato.Ff.App
{
    /// <summary>
    /// The program: the boot strapper does the whole run, finding the views in this assembly.
    /// </summary>
    public static class Program
    {
        [STAThread]
        public static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            new BootStrapper(args, new Assembly[] { typeof(Program).Assembly }).Run();
        }
    }
}
