using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("JaltaLio.Tests")]
