/*
 * Bound from configuration; holds the API keys, which are tried in array order.
 */
namespace MenuOnlineFendanix.services.Export.TinifyServices;

public class TinifyOptions
{
    public string[] TinyPngKeys { get; set; }
}
