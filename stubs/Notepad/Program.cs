// Stand-in for Windows' Notepad.exe (this machine lacks it): shows the text of the file it is
// given.
using System;
using System.IO;
using System.Windows.Forms;

namespace Notepad
{
    static class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            var file = new FileInfo(string.Join(" ", args).Trim('"'));
            string text;
            using (var reader = new StreamReader(file.Open(FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
            {
                text = reader.ReadToEnd();
            }
            var textBox = new TextBox { Dock = DockStyle.Fill, Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Both, WordWrap = false, Text = text };
            var form = new Form { Text = file.Name + " - Notepad", Width = 800, Height = 500 };
            form.Controls.Add(textBox);
            Application.Run(form);
        }
    }
}
