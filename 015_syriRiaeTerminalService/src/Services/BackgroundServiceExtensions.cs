using syriRia.eTerminalService.Services;
using Microsoft.Extensions.DependencyInjection;

namespace syriRia.eTerminalService
{
    public static class BackgroundServiceExtensions
    {
        /// <summary>
        /// Registers one singleton, under its own type and as <see cref="IeTerminalBackgroundService"/>, so that
        /// <see cref="AppContextService"/> starts it.
        /// </summary>
        public static IServiceCollection AddETerminalBackgroundService<TImpl>(this IServiceCollection builder)
            where TImpl : class, IeTerminalBackgroundService
        {
            builder.AddSingleton<TImpl>();
            builder.AddSingleton<IeTerminalBackgroundService>(x => x.GetRequiredService<TImpl>());
            return builder;
        }

        /// <summary>
        /// Registers one singleton, under its own type, under <typeparamref name="TService"/> and as
        /// <see cref="IeTerminalBackgroundService"/>, so that <see cref="AppContextService"/> starts it.
        /// </summary>
        public static IServiceCollection AddETerminalBackgroundService<TService, TImpl>(this IServiceCollection builder)
            where TService : class
            where TImpl : class, TService, IeTerminalBackgroundService
        {
            builder.AddETerminalBackgroundService<TImpl>();
            builder.AddSingleton<TService>(x => x.GetRequiredService<TImpl>());
            return builder;
        }
    }
}
