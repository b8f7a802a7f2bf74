/*
 * Keeps a list of active occurrence view models in step with the client's OccurrenceActivated
 * event, mapping each incoming OccurrenceData with AutoMapper.
 */
using System;
using System.Linq;
using AutoMapper;
using CALBEREL.Atlas.Meeting.Network;
using CALBEREL.Atlas.Model;

namespace CALBEREL.Atlas.Meeting.ViewModels
{
    public class MainViewModel
    {
        public ATObservableCollection<OccurrenceViewModel> ActiveOccurrences { get; }

        private readonly IMapper m_mapper;

        /// <summary>
        /// Uses a mapper built by MapperFactory when none is supplied.
        /// </summary>
        public MainViewModel(IClient a_client) : this(a_client, CltMapping.MapperFactory.Init())
        {
        }

        public MainViewModel(IClient a_client, IMapper a_mapper)
        {
            if (a_client == null)
            {
                throw new ArgumentNullException(nameof(a_client));
            }

            m_mapper = a_mapper ?? throw new ArgumentNullException(nameof(a_mapper));

            ActiveOccurrences = new ATObservableCollection<OccurrenceViewModel>(true);

            a_client.OccurrenceActivated += ClientOnOccurrenceActivated;
        }

        private void ClientOnOccurrenceActivated(object a_sender, Network.Dtos.Data.OccurrenceData a_e)
        {
            // A Guid already in the list is updated in place; otherwise a new view model is added.
            // For example, two events with the same Guid give one entry holding the second event's
            // subject, organizer and start.
            var occurrenceModel = ActiveOccurrences.FirstOrDefault(a_model => a_model.Guid == a_e.Guid);

            if (occurrenceModel != null)
            {
                m_mapper.Map(a_e, occurrenceModel);
            }
            else
            {
                var model = m_mapper.Map<OccurrenceViewModel>(a_e);
                ActiveOccurrences.Add(model);
            }
        }
    }
}
