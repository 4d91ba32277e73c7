/*
 * Edit request for one product: a base64 image and its file extension, with an optional new name,
 * description and price.
 */
namespace MenuOnlineFendanix.DTOs;

public class EditProductDTO
{
    public int ProductId { get; set; }
    public string ImageAsBase64 { get; set; }
    public string ImageExtension { get; set; }
    public string? Name { get; set; }
    public string? Description { get; set; }
    public decimal? Price { get; set; }
    public bool Enabled { get; set; }
}
