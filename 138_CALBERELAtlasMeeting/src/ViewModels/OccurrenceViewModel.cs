/*
 * Bindable view of one occurrence. Its Guid is fixed at construction and serves as its identity in
 * MainViewModel, while the other values are stored through the base class's AutoGet and AutoSet.
 */
using System;
using CALBEREL.Atlas.Model;
using JetBrains.Annotations;

namespace CALBEREL.Atlas.Meeting.ViewModels
{
    public class OccurrenceViewModel : ATPropertyChangedBase
    {
        public ATGuid Guid { get; }

        [ATSupportPropertyChanged(true)]
        [CanBeNull]
        public string Subject
        {
            get => AutoGet<string>();
            set => AutoSet(value);
        }

        [ATSupportPropertyChanged(true)]
        [CanBeNull]
        public string Organizer
        {
            get => AutoGet<string>();
            set => AutoSet(value);
        }

        [ATSupportPropertyChanged(true)]
        public DateTime Start
        {
            get => AutoGet<DateTime>();
            set => AutoSet(value);
        }

        /// <summary>
        /// Without a Guid, a new one from ATGuid.NewGuid is used.
        /// </summary>
        public OccurrenceViewModel() : this(ATGuid.NewGuid())
        {
        }

        public OccurrenceViewModel(ATGuid a_guid)
        {
            Guid = a_guid;
        }
    }
}
