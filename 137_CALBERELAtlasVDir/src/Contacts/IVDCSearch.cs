using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Unity;

namespace CALBEREL.Atlas.VDir.Contacts
{
    /// <summary>
    /// Such-Schnittstelle einer Kontaktquelle (Provider)
    /// </summary>
    public interface IVDCSearch : IDisposable
    {
        /// <summary>
        /// Wird aufgerufen, sobald sich die Liste der Adressbücher geändert hat
        /// </summary>
        event EventHandler<EventArgs> OnAdaptersChanged;

        VDCProvider Provider { get; }

        /// <summary>
        /// Kann die Quelle derzeit suchen?
        /// </summary>
        bool IsInService { get; }

        /// <summary>
        /// Schreibrechte, die die Quelle anbietet
        /// </summary>
        VDCEditCaps EditCapabilities { get; }

        /// <summary>
        /// Alle Adressbücher der Quelle
        /// </summary>
        Task<List<IVDCAdapter>> GetAdaptersAsync();

        Task<VDCSearchResponse> SearchAsync(ATUri a_searchValue, VDCRequest a_request, VDCCategory a_category, CancellationToken? a_cancellationToken = null, IProgress<IReadOnlyList<VDCContact>> a_progress = null);

        Task<VDCSearchResponse> SearchAsync(ATUri a_searchValue, VDCRequest a_request, IReadOnlyList<IVDCAdapter> a_adaptersToSearch = null, CancellationToken? a_cancellationToken = null, IProgress<IReadOnlyList<VDCContact>> a_progress = null);

        Task<VDCSearchResponse> SearchAsync(ATUri[] a_searchValue, VDCRequest a_request, VDCCategory a_category, CancellationToken? a_cancellationToken = null, IProgress<IReadOnlyList<VDCContact>> a_progress = null);

        Task<VDCSearchResponse> SearchAsync(ATUri[] a_searchValue, VDCRequest a_request, IReadOnlyList<IVDCAdapter> a_adaptersToSearch = null, CancellationToken? a_cancellationToken = null, IProgress<IReadOnlyList<VDCContact>> a_progress = null);

        Task<VDCSearchResponse> SearchFulltextAsync(string a_text, VDCRequest a_request, IReadOnlyList<IVDCAdapter> a_adaptersToSearch = null, CancellationToken? a_cancellationToken = null, IProgress<IReadOnlyList<VDCContact>> a_progress = null);

        Task<VDCSearchResponse> SearchFulltextAsync(string a_text, VDCRequest a_request, VDCCategory a_category, CancellationToken? a_cancellationToken = null, IProgress<IReadOnlyList<VDCContact>> a_progress = null);

        /// <summary>
        /// Erzeugt die Schreib-Schnittstelle dieser Quelle (null, wenn keine)
        /// </summary>
        Task<IVDCEdit> CreateEditAsync();
    }

    /// <summary>
    /// Schreib-Schnittstelle einer Kontaktquelle
    /// </summary>
    public interface IVDCEdit : IVDCSearch
    {
        VDCEditCaps GetEditCapabilities(VDCContact a_contact);

        Task DeleteAsync(VDCContact a_contact);

        Task<VDCContact> AddOrUpdateAsync(VDCContact a_contact, VDCContact a_originalReference, IEnumerable<string> a_filter = null, Dictionary<Tuple<VDCProvider, IVDCAdapter>, object> a_providerInfo = null);

        Task<VDCContact> AddAsync(IReadOnlyList<VDCField> a_fields, Dictionary<Tuple<VDCProvider, IVDCAdapter>, object> a_providerInfo = null);
    }

    /// <summary>
    /// MEF-Metadaten einer Factory (Export-Metadaten "Provider" und "Priority")
    /// </summary>
    public interface IVDCFactoryInfo
    {
        VDCProvider Provider { get; }

        /// <summary>
        /// Kleinerer Wert wird bevorzugt
        /// </summary>
        int Priority { get; }
    }

    /// <summary>
    /// Factory einer Kontaktquelle (per MEF exportiert); liefert ihre Metadaten auch selbst
    /// </summary>
    public interface IVDCFactory : IVDCFactoryInfo
    {
        IVDCSearch CreateSearch(VDCConfig a_config, IUnityContainer a_unity);

        IVDCEdit CreateEdit(VDCConfig a_config, IUnityContainer a_unity);
    }
}
