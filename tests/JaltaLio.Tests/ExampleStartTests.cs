using System;
using System.IO;
using System.Reflection;
using Xunit;

namespace JaltaLio.Tests
{
    /// <summary>The example start's answer to a job given too little input or input it can't take.</summary>
    public class ExampleStartTests
    {
        static Int32 Run(TextWriter output, TextWriter error, params String[] args)
        {
            var main = Assembly.Load("JaltaLio.Example").GetType("JaltaLio.Example.Program").GetMethod("Main", BindingFlags.Static | BindingFlags.NonPublic);
            TextWriter oldOutput = Console.Out, oldError = Console.Error;
            Console.SetOut(output);
            Console.SetError(error);
            try { return (Int32)main.Invoke(null, new Object[] { args }); }
            finally { Console.SetOut(oldOutput); Console.SetError(oldError); }
        }

        [Fact]
        public void TooFewArgumentsShowTheUsageAndAnUnansweredExceptionIsOneLine()
        {
            var output = new StringWriter();
            Assert.Equal(1, Run(output, new StringWriter(), "hl7-lab", "labcorp"));
            Assert.StartsWith("usage: JaltaLio.Example.exe hl7-lab ", output.ToString());

            var error = new StringWriter();
            Assert.Equal(2, Run(new StringWriter(), error, "hl7-lab", "labcorp", Path.Combine(Path.GetTempPath(), "missing-" + Guid.NewGuid() + ".hl7")));
            Assert.Matches("^hl7-lab: .*missing-.*\\.hl7.*\r?\n$", error.ToString());
        }
    }
}
