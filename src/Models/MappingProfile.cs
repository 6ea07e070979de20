/*
 * AutoMapper maps Person to PersonVM and back, without ParentNode, and Person to SahmolErth for
 * the results.
 */
using AutoMapper;

namespace ErthOnline.Models
{
    public class MappingProfile : Profile
    {
        public MappingProfile()
        {
            CreateMap<Person, PersonVM>();
            CreateMap<PersonVM, Person>().ForMember(person => person.ParentNode, options => options.Ignore());
            CreateMap<Person, SahmolErth>();
        }
    }
}
