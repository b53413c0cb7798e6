using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("JaltaLio.Example")]
[assembly: InternalsVisibleTo("JaltaLio.Tests")]
