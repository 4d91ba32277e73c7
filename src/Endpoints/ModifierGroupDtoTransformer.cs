/*
 * Builds a ModifierGroupDTO with AutoMapper, then replaces its option list with mapped copies of
 * GetAllModifierOptionsIncludingBase, so any options the mapper set are discarded.
 */
using MenuOnlineFendanix.DTOs;
using MenuOnlineFendanix.Entities;
using AutoMapper;

namespace MenuOnlineFendanix.Endpoints
{
    internal class ModifierGroupDtoTransformer
    {
        internal ModifierGroupDTO Transform(ModifierGroup modifierGroup, IMapper mapper)
        {
            var modifierGroupDto = mapper.Map<ModifierGroupDTO>(modifierGroup);
            modifierGroupDto.ModifierGroupOptions = modifierGroup.GetAllModifierOptionsIncludingBase().Select(o => mapper.Map<ModifierOptionDTO>(o)).ToList();

            return modifierGroupDto;
        }
    }
}
