/*
 * Registers Tinify compression: binds TinifyOptions to the "TinifySettings" configuration section
 * and registers TinifyAPIClient as one shared IImageCompressor.
 */
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;

namespace MenuOnlineFendanix.services.Export.TinifyServices;

public static class TinifyExtensions
{


    public static void RegisterTinify(this IServiceCollection services, IConfiguration configuration)
    {
        services.Configure<TinifyOptions>(configuration.GetSection("TinifySettings"));
        services.AddSingleton<IImageCompressor, TinifyAPIClient>();
    }
}
