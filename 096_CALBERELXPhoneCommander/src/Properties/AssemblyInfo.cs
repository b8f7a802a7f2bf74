[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("MainClient.Tests")]
