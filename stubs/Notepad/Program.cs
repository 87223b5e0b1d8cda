// Stand-in for Windows' Notepad.exe (a host program that can't be had here). MXPBridge starts
// "Notepad.exe <file>" to show its licence file (the MAC addresses to send), its log and the key
// files; this plain window shows the named file's text, lets it be edited and saves it back.
// It is built beside MXPBridge.exe, where Mono finds it when the program runs in that folder.
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

static class Notepad
{
    [STAThread]
    static void Main(string[] args)
    {
        string path = string.Join(" ", args).Trim('"');
        // Mono's process start drops the backslash a Windows program puts between folder and
        // file name ("C:\dir\file" arrives as "dirfile"); such a name is found again in the
        // working folder, which the caller shares.
        string cwd = Directory.GetCurrentDirectory();
        if (!File.Exists(path) && path.StartsWith(cwd) && File.Exists(Path.Combine(cwd, path.Substring(cwd.Length))))
            path = Path.Combine(cwd, path.Substring(cwd.Length));
        Form form = new Form { Text = Path.GetFileName(path) + " - Notepad", ClientSize = new Size(600, 300), StartPosition = FormStartPosition.Manual, Location = new Point(0, 0) };
        TextBox text = new TextBox { Multiline = true, ScrollBars = ScrollBars.Both, WordWrap = false, Dock = DockStyle.Fill, Font = new Font(FontFamily.GenericMonospace, 9F) };
        Button save = new Button { Text = "Save", Dock = DockStyle.Bottom };
        text.Text = File.Exists(path) ? File.ReadAllText(path) : "";
        save.Click += (s, e) => File.WriteAllText(path, text.Text);
        form.Controls.Add(text);
        form.Controls.Add(save);
        Application.Run(form);
    }
}
