/*
 * Carries a list of category ids for reordering; it starts empty.
 */
namespace MenuOnlineFendanix.DTOs;

public class UpdateCategoryOrderDTO {
    public List<int> CategoryIds { get; set; } = new List<int>();
}
