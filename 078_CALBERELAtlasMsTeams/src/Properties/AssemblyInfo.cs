[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("M365Sync.Tests")]
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("DynamicProxyGenAssembly2")]
