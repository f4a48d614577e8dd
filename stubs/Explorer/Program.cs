// Stand-in for Windows' Explorer.exe (this machine lacks it): shows the folder it is given, with
// the folders and files in it.
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace Explorer
{
    static class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            var folder = new DirectoryInfo(string.Join(" ", args).Trim('"'));
            var list = new ListBox { Dock = DockStyle.Fill };
            list.Items.AddRange(folder.GetDirectories().Select(d => (object)(d.Name + Path.DirectorySeparatorChar))
                .Concat(folder.GetFiles().Select(f => (object)f.Name)).ToArray());
            var form = new Form { Text = folder.FullName, Width = 600, Height = 400 };
            form.Controls.Add(list);
            Application.Run(form);
        }
    }
}
