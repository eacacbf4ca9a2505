/*
 * Entry point that builds the generic host, replaces the default logging providers with console
 * and trace-source output, and runs the web host configured by Startup until shutdown.
 */
using Microsoft.AspNetCore;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace ElriVel
{
    public class Program
    {
        public static void Main(string[] args)
        {
            CreateHostBuilder(args).Build().Run();
        }

        public static IHostBuilder CreateHostBuilder(string[] args) =>
            Host.CreateDefaultBuilder(args)
                .ConfigureLogging((logging) =>
                {
                    // Clearing first removes the providers the default builder adds, leaving only
                    // those registered below.
                    logging.ClearProviders();
                    logging.AddConsole();
                    logging.AddTraceSource($"{Microsoft.Extensions.Logging.LogLevel.Information}, ActivityTracing");
                })
                .ConfigureWebHostDefaults(webBuilder =>
                {
                    // Startup supplies the service registrations and the request pipeline.
                    webBuilder.UseStartup<Startup>();
                });
    }
}
