/*
 * Starts the Blazor WebAssembly app by building a host, mounting App on the #app element and
 * registering services before running it.
 */
using ErthOnline.Models;
using ErthOnline.Services;
using Microsoft.AspNetCore.Components.WebAssembly.Hosting;
using Microsoft.Extensions.DependencyInjection;
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace ErthOnline
{
    public class Program
    {
        public static async Task Main(string[] args)
        {
            var builder = WebAssemblyHostBuilder.CreateDefault(args);
            builder.RootComponents.Add<App>("#app");
            // Registration has to happen before Build, because the built host's service container
            // is fixed.
            AddServices(builder.Services, builder.HostEnvironment.BaseAddress);
            await builder.Build().RunAsync();
        }

        public static void AddServices(IServiceCollection services, string baseAddress)
        {
            // Relative request paths resolve against the app's own base address.
            services.AddScoped(sp => new HttpClient { BaseAddress = new Uri(baseAddress) });
            services.AddScoped<IRepository, Repository>();
            services.AddScoped<ToastService>();
            services.AddAutoMapper(configuration => configuration.AddProfile<MappingProfile>());
        }
    }
}
