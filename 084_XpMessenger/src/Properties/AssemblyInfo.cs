[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Commander.Tests")]
