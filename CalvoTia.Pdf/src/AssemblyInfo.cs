using System.Runtime.CompilerServices;

// The writer's rules (deflate, encryption, object writing) are tested through its internal members.
[assembly: InternalsVisibleTo("JaltaLio.Tests")]
