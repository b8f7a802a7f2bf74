/*
 * Defines the one AutoMapper map from the network OccurrenceData to OccurrenceViewModel.
 * MainViewModel uses it both to create view models and to refresh existing ones.
 */
using AutoMapper;
using CALBEREL.Atlas.Meeting.Network.Dtos.Data;
using CALBEREL.Atlas.Meeting.ViewModels;

namespace CALBEREL.Atlas.Meeting.CltMapping
{
    public class ClientProfile : Profile
    {
        public ClientProfile()
        {
            CreateMap<OccurrenceData, OccurrenceViewModel>()
                .ConstructUsing(a_src => new OccurrenceViewModel(a_src.Guid))
                .ForMember(a_dst => a_dst.Guid, (a_opt) => a_opt.MapFrom(a_src => a_src.Guid))
                .ForMember(a_dst => a_dst.Start, (a_opt) => a_opt.MapFrom(a_src => a_src.Start))
                .ForMember(a_dst => a_dst.Organizer, (a_opt) => a_opt.MapFrom(a_src => a_src.Organizer))
                .ForMember(a_dst => a_dst.Subject, (a_opt) => a_opt.MapFrom(a_src => a_src.Subject));
        }
    }
}
