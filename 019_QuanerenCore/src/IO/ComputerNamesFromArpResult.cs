using System.Threading;

namespace Quaneren.Core.IO
{
    /// <summary>Contains results from <see cref="Network.TryGetComputerNamesFromArpAsync(System.Threading.CancellationToken, IOProgress{ComputerNamesFromArpResult})"/>.</summary>
    /// <param name="name">The name of the computer.</param>
    /// <param name="totalNames">The total names to process.</param>
    /// <param name="cancellationToken">A cancellation token to cancel the operation.</param>
    public class ComputerNamesFromArpResult
    {
        /// <summary>Initializes a new instance of the <see cref="ComputerNamesFromArpResult"/> class.</summary>
        /// <param name="name">The name.</param>
        /// <param name="totalNames">The total names.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        public ComputerNamesFromArpResult(string name, double totalNames, CancellationToken cancellationToken)
        {
            // A null name becomes an empty string and leaves ShortName null, which is how
            // Completed is built.
            Name = name?.ToLower() ?? "";
            TotalNames = totalNames;
            CancellationToken = cancellationToken;

            if (!string.IsNullOrWhiteSpace(name))
            {
                // For "PC01.corp.local" the parts are "PC01", "corp" and "local", so ShortName is
                // "pc01". With no period, ShortName is the whole name in lowercase.
                string[] p = name.Split('.');
                ShortName = p.Length > 1 ? p[0].ToLower() : name.ToLower(); // p[0] is the host name, the rest is domain name
            }
        }

        /// <summary>Gets the name of the computer.</summary>
        /// <value>The name.</value>
        public string Name { get; }

        /// <summary>Gets the short name, which is the lowercase version characters before the first period, or the entire <see cref="Name"/> if there is no period.</summary>
        /// <value>The name of the short.</value>
        public string ShortName { get; }

        /// <summary>Gets the total computer number of names to process.</summary>
        /// <value>The total names.</value>
        public double TotalNames { get; }

        /// <summary>Gets the cancellation token.</summary>
        /// <value>The cancellation token.</value>
        public CancellationToken CancellationToken { get; }

        /// <summary>Gets an instance indicating the operation has completed.</summary>
        /// <value>The completed.</value>
        public static ComputerNamesFromArpResult Completed => new ComputerNamesFromArpResult(null, 100, CancellationToken.None);
    }
}
