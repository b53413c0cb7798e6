using System;
using System.Collections.Generic;
using System.Linq;

namespace JaltaLio.Example
{
    /// <summary>
    /// The start: runs one job of the suite, named by the first argument, on the input given after it.
    /// Each part joins its jobs to the table below.
    /// </summary>
    static partial class Program
    {
        static readonly Dictionary<String, Tuple<String, Func<String[], Int32>>> jobs = new Dictionary<String, Tuple<String, Func<String[], Int32>>>();

        static void Job(String name, String usage, Func<String[], Int32> run) => jobs[name] = Tuple.Create(usage, run);

        static Int32 Usage(String name)
        {
            Console.WriteLine("usage: JaltaLio.Example.exe " + name + " " + jobs[name].Item1);
            return 1;
        }

        static Int32 Main(String[] args)
        {
            foreach (var register in typeof(Program).GetMethods(System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).Where(m => m.Name.StartsWith("Register")))
                register.Invoke(null, null);

            if (args.Length == 0 || !jobs.ContainsKey(args[0]))
            {
                Console.WriteLine("usage: JaltaLio.Example.exe JOB [ARGS...]");
                foreach (var job in jobs.OrderBy(j => j.Key)) Console.WriteLine("  " + job.Key + " " + job.Value.Item1);
                return 1;
            }
            // A job that stops on its input without a word shows its usage; an exception it does not answer is one line.
            var output = new NotingWriter(Console.Out);
            Console.SetOut(System.IO.TextWriter.Synchronized(output));
            try
            {
                var result = jobs[args[0]].Item2(args.Skip(1).ToArray());
                return result == 1 && !output.Written ? Usage(args[0]) : result;
            }
            catch (Exception e)
            {
                Console.Error.WriteLine(args[0] + ": " + e.GetBaseException().Message);
                return 2;
            }
            finally
            {
                Console.SetOut(output.Inner);
            }
        }

        /// <summary>Console output that notes whether anything was written to it.</summary>
        sealed class NotingWriter : System.IO.TextWriter
        {
            public readonly System.IO.TextWriter Inner;
            public Boolean Written;

            public NotingWriter(System.IO.TextWriter inner) { Inner = inner; }

            public override System.Text.Encoding Encoding => Inner.Encoding;

            public override void Write(Char value) { Written = true; Inner.Write(value); }

            public override void Write(String value) { Written = true; Inner.Write(value); }

            public override void Flush() => Inner.Flush();
        }
    }
}
