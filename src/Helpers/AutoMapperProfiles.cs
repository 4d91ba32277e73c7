/*
 * AutoMapper maps between entities and API DTOs; Program.cs registers AutoMapper by scanning this
 * assembly, which picks up this profile.
 */
using AutoMapper;
using MenuOnlineFendanix.DTOs;
using MenuOnlineFendanix.Entities;

namespace MenuOnlineFendanix.Helpers
{
    public class AutoMapperProfiles : Profile
    {
        public AutoMapperProfiles()
        {
            // ReverseMap lets restricted food times map both ways, so a DTO can also map back to
            // the entity.
            CreateMap<RestrictedFoodTimes, RestrictedFoodTimesDTO>().ReverseMap();

            CreateMap<SiteSettings, SiteSettingsDTO>();
            // IRepositorySiteSettings.GetAll returns the single row, or null, which the endpoint
            // maps to a list.
            CreateMap<SiteSettings, List<SiteSettingsDTO>>()
                .ConvertUsing((siteSettings, _, context) => siteSettings is null
                    ? new List<SiteSettingsDTO>()
                    : new List<SiteSettingsDTO> { context.Mapper.Map<SiteSettingsDTO>(siteSettings) });

            CreateMap<Translation, TranslationDTO>();

            // Each link row is replaced by its target, ProductCategory by its Category and so on,
            // so the targets must be loaded, as RepositoryProducts.GetAll does.
            CreateMap<Product, ProductDTO>()
                .ForMember(x => x.Images, options => options.MapFrom(x => x.Image))
                .ForMember(x => x.Categories, options => options.MapFrom(x => x.ProductCategories.Select(y => y.Category)))
                .ForMember(x => x.ModifierGroups, options => options.MapFrom(x => x.ProductModifierGroups.Select(y => y.ModifierGroup)))
                .ForMember(x => x.Variants, options => options.MapFrom(x => x.ProductVariants.Select(y => y.Variant)));
            CreateMap<Variant, VariantDTO>();
            CreateMap<ModifierGroup, ModifierGroupDTO>()
                .ForMember(x => x.ModifierGroupBase, options => options.MapFrom(x => x.ModifierGroupBaseId));
            CreateMap<Category, CategoryDTO>();
            // ModifierOption maps onto its own type, matching the export bundle, which lists
            // options as entities.
            CreateMap<ModifierOption, ModifierOption>();
            CreateMap<ModifierOption, ModifierOptionDTO>();
        }
    }
}
