[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("AddIns.Tests")]
