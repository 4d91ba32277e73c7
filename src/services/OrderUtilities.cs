/*
 * Builds, for one order line, a map from modifier group descriptor to the names of the options
 * chosen in that group. Options and groups are loaded per group id and paired, then regrouped by a
 * (label, ordering) key. When useNameToPrint is set, printing names are preferred over plain
 * names.
 */
using MenuOnlineFendanix.Entities;
using MenuOnlineFendanix.Repositories;

namespace MenuOnlineFendanix.services
{
    public class OrderUtilities
    {
        public async Task<IDictionary<(string Label, int? SortOrder), IEnumerable<string>>> GetModifiersByGroupFromOrderDetail(
            OrderDetails orderDetail,
            IRepositoryModifierOptions modifierOptionsRepository,
            IRepositoryModifierGroups modifierGroupRepository,
            bool useNameToPrint = true)
        {

            var modifierOptionAndGroup = new List<ModifierOptionAndGroup>();

            foreach (var modifierOptionsByGroup in orderDetail.OrderDetailModifier.GroupBy(item => item.ModifierGroupId))
            {
                // Option ids go through a HashSet, so an option selected twice in one group is
                // requested only once.
                var modifierOptions = await modifierOptionsRepository.GetByIds(
                    modifierOptionsByGroup.Select(o => o.ModifierOptionId).ToHashSet(),
                    query => modifierOptionsRepository.PrecacheModifierGroups(query)
                );

                var modifierGroup = await modifierGroupRepository.GetById(modifierOptionsByGroup.Key);

                modifierOptionAndGroup.AddRange(modifierOptions.Select(o => new ModifierOptionAndGroup(o, modifierGroup)));
            }

            // Groups with the same label and ordering merge under one key even when their ids
            // differ. The ordering is kept in the key, but the dictionary itself is not sorted.
            var modifierOptionsGrouped = modifierOptionAndGroup
                .GroupBy(
                    modifier => GetModifierGroupDescriptor(modifier.ModifierGroup),
                    modifier => GetModifierOptionDescriptor(modifier.ModifierOption)
                )
                .ToDictionary(
                    group => group.Key,
                    value => value.AsEnumerable()
                );

            return modifierOptionsGrouped;

            (string Label, int? SortOrder) GetModifierGroupDescriptor(ModifierGroup modifierGroup)
            {
                // With useNameToPrint false, the label is used as it is, and null becomes an empty
                // string.
                string groupKey = useNameToPrint
                    ? GetPopulatedValue(modifierGroup.NameToPrint, modifierGroup.Label)
                    : modifierGroup.Label ?? string.Empty;

                return (groupKey, modifierGroup.Ordering);
            }

            string GetModifierOptionDescriptor(ModifierOption modifierOption)
            {
                return useNameToPrint
                    ? GetPopulatedValue(modifierOption.NameToPrint, modifierOption.Name)
                    : modifierOption.Name ?? string.Empty;
            }
        }

        /// <summary>
        /// Returns value unless it is null or empty, then the fallback, then an empty string.
        /// NameToPrint '' with Label 'Size' gives 'Size', and both null gives ''.
        /// </summary>
        private string GetPopulatedValue(string value, string defaultValue)
        {
            return string.IsNullOrEmpty(value) ? defaultValue ?? string.Empty : value;
        }


        #region ht

        private class ModifierOptionAndGroup
        {
            public ModifierOption ModifierOption { get; set; }
            public ModifierGroup ModifierGroup { get; set; }

            public ModifierOptionAndGroup(ModifierOption modifierOption, ModifierGroup modifierGroup)
            {
                this.ModifierOption = modifierOption;
                this.ModifierGroup = modifierGroup;
            }
        }
        #endregion

    }
}
