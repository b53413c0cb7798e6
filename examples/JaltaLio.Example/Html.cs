/*
 * Registers the html-edit job, which puts the Tern editor control into a shown 800 by 600 form,
 * reads the input HTML file into it through an Htn bound to that control, and saves the content to
 * the output path.
 */
using System;
using System.IO;
using CalvoTia.HT;
using CalvoTia.TE;
using System.Windows.Forms;

namespace JaltaLio.Example
{
    static partial class Program
    {
        // CalvoTia.HT on CalvoTia.TE: a window with the editor control, an HTML file read into it and what it holds saved as HTML.
        static void RegisterHtml()
        {
            Job("html-edit", "IN.html OUT.html   (load IN into the editor window, save it to OUT)", args =>
            {
                if (args.Length < 2) return 1;
                var tern = new Tern();
                var form = new Form { Text = "HTML editor", ClientSize = new System.Drawing.Size(800, 600) };
                tern.Dock = DockStyle.Fill;
                form.Controls.Add(tern);
                form.Show();
                // Holds the name of the call in progress so the catch can say where it stopped; it
                // starts as "Htn" because the constructor can throw too.
                string step = "Htn";
                try
                {
                    var htn = new Htn(tern, false);
                    step = "HtsRead";
                    // A false result gives exit code 1, a thrown exception gives 2, and success
                    // gives 0.
                    if (!htn.HtsRead(0, Path.GetFullPath(args[0]), null, "")) { Console.WriteLine(step + " failed"); return 1; }
                    step = "HtsSave";
                    string html;
                    if (!htn.HtsSave(0, args[1], out html)) { Console.WriteLine(step + " failed"); return 1; }
                }
                catch (Exception e)
                {
                    Console.WriteLine("stopped in " + step + ": " + e.GetType().Name + ": " + e.Message);
                    return 2;
                }
                // Only the input path is made full before reading; the output path is passed as
                // given and resolved here against the current directory just for the message.
                Console.WriteLine("written " + Path.GetFullPath(args[1]));
                return 0;
            });
        }
    }
}
