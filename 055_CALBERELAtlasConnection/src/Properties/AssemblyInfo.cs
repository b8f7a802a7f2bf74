// The tests of the single sign-on service side.
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Core.Tests")]
