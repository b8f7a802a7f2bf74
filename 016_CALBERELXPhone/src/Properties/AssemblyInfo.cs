[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Dialog.Tests")]
