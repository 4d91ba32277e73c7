/*
 * Loads enabled products for the menu, translates them into a chosen language, and applies edits
 * from an EditProductDTO to a stored product. Translation matches each product name, modifier
 * group label and modifier option name against a translation's EntityText within the same entity
 * type, ignoring case. The translated text then overwrites the text on the loaded objects in
 * place. An update checks that the product exists, optionally replaces its image through
 * ImagesBusinessLogic, then reloads the product and writes the remaining fields back through the
 * repository.
 */
using MenuOnlineFendanix.DTOs;
using MenuOnlineFendanix.Entities;
using MenuOnlineFendanix.Repositories;
using Microsoft.IdentityModel.Tokens;

namespace MenuOnlineFendanix.BusinessLogic
{
    public class ProductBusinessLogic
    {
        private IRepositoryProducts productRepository;
        private IRepositoryTranslations translationsRepository;
        private readonly ImagesBusinessLogic imagesBusiness;

        public ProductBusinessLogic(IRepositoryProducts productRepository, IRepositoryTranslations translationsRepository,
            ImagesBusinessLogic imagesBusiness)
        {
            this.productRepository = productRepository;
            this.translationsRepository = translationsRepository;
            this.imagesBusiness = imagesBusiness;
        }

        public async Task<IEnumerable<Product>> LoadProducts(string languageCode)
        {
            var products = await productRepository.GetAllEnabled();

            // A null, empty or whitespace language code returns the products untranslated.
            if (!string.IsNullOrWhiteSpace(languageCode))
            {
                // Translations are loaded once and then searched linearly for each entity, so the
                // cost grows with the number of products times the number of translations.
                var translations = await translationsRepository.GetAllForProductsAndDependentObjects(languageCode);
                Translation translation = null;

                foreach (var product in products)
                {
                    // Matching uses the current text, not an id: a translation whose EntityText is
                    // 'pizza' applies to a product named 'Pizza'. If several translations match,
                    // FirstOrDefault takes the first one in the returned sequence.
                    translation = translations.FirstOrDefault(x =>
                        x.TranslationEntityType == TranslationEntityType.Product &&
                        string.Equals(x.EntityText, product.Name, StringComparison.OrdinalIgnoreCase));

                    if (translation != null)
                    {
                        // A null TranslatedName or TranslatedDescription leaves that field in its
                        // original language.
                        product.Name = translation.TranslatedName ?? product.Name;
                        product.Description = translation.TranslatedDescription ?? product.Description;
                    }

                    foreach (var modifierGroup in product.ProductModifierGroups)
                    {
                        translation = translations.FirstOrDefault(x =>
                        x.TranslationEntityType == TranslationEntityType.ModifierGroup
                            && string.Equals(x.EntityText, modifierGroup.ModifierGroup?.Label, StringComparison.OrdinalIgnoreCase));

                        if (translation != null)
                        {
                            modifierGroup.ModifierGroup.Label = translation.TranslatedName ?? modifierGroup.ModifierGroup.Label;
                        }

                        // Each option returned by GetAllModifierOptionsIncludingBase is matched by
                        // name against ModifierOption translations, so options that share a name
                        // all receive the same translated text.
                        foreach (var modifierOption in modifierGroup.ModifierGroup.GetAllModifierOptionsIncludingBase())
                        {
                            translation = translations.FirstOrDefault(x =>
                            x.TranslationEntityType == TranslationEntityType.ModifierOption &&
                                   string.Equals(x.EntityText, modifierOption.Name, StringComparison.OrdinalIgnoreCase));

                            if (translation != null)
                            {
                                modifierOption.Name = translation.TranslatedName ?? modifierOption.Name;
                            }
                        }
                    }
                }
            }

            return products;
        }

        public async Task UpdateProduct(EditProductDTO editProductDto)
        {
            // A missing id throws KeyNotFoundException before the image or any field is touched.
            var productExists = await productRepository.IfExists(editProductDto.ProductId);

            if (!productExists)
                throw new KeyNotFoundException($"Product with id {editProductDto.ProductId} not found.");

            // Without an image the stored one stays; a malformed Base64 string throws here, after
            // the existence check but before any field changes.
            if (!editProductDto.ImageAsBase64.IsNullOrEmpty())
            {
                var productImageBytes = Convert.FromBase64String(editProductDto.ImageAsBase64);
                await imagesBusiness.AssignImageToProduct(editProductDto.ProductId, productImageBytes, editProductDto.ImageExtension);
            }

            // Reload product after image update
            var product = await productRepository.GetById(editProductDto.ProductId);

            // If the reload finds nothing, the method returns without error, even though the image
            // step may already have run.
            if(product is not null)
            {
                // Name acts as the switch for the text fields. An empty or null Name leaves Name,
                // Description and Price unchanged. A non-empty Name also overwrites Description
                // and Price with whatever the DTO holds, including null or zero.
                if (!editProductDto.Name.IsNullOrEmpty())
                {
                    product.Name = editProductDto.Name;
                    product.Description = editProductDto.Description;
                    product.Price = editProductDto.Price;
                }

                // Enabled is applied on every call, so a DTO sent only to change the image still
                // sets this flag from its own value.
                product.Enabled = editProductDto.Enabled;

                await productRepository.Update(product);
            }
        }
    }
}
