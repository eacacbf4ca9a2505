/*
 * Configures the web application: registers MVC controllers, React single-page-app static files, a
 * SettingsApplication singleton and CORS. It builds the request pipeline with error handling, a
 * dated log file, HTTPS redirection, static files, controller routing and, last, the SPA fallback.
 * Its constructor creates the log folder so file logging can write on startup.
 */
using ElriVel.Controllers;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.SpaServices.ReactDevelopmentServer;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using System;
using System.IO;

namespace ElriVel
{
    public class Startup
    {
        public IConfiguration Configuration { get; }
        /// <summary>
        /// Shares the IPosWishlist folder under local application data with the settings file.
        /// </summary>
        public static String LogDir { get; } = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "IPosWishlist", "Logs");

        public Startup(IConfiguration configuration)
        {
            Configuration = configuration;

            //Creates directory if not exist
            if (!Directory.Exists(LogDir))
                Directory.CreateDirectory(LogDir);
        }

        // This method gets called by the runtime. Use this method to add services to the container.
        public void ConfigureServices(IServiceCollection services)
        {
            services.AddControllersWithViews();
            // In production, built client files are read from ClientApp/build.
            services.AddSpaStaticFiles(configuration => { configuration.RootPath = "ClientApp/build"; });
            // Creating an instance runs SettingsApplication's static constructor, so the settings
            // file is created or loaded while services are configured.
            services.AddSingleton(new SettingsApplication());
            services.AddCors();
        }

        // This method gets called by the runtime. Use this method to configure the HTTP request pipeline.
        public void Configure(IApplicationBuilder app, IWebHostEnvironment env, ILoggerFactory loggerFactory)
        {
            if (env.IsDevelopment())
            {
                app.UseDeveloperExceptionPage();
            }
            else
            {
                app.UseExceptionHandler("/error");
                app.UseHsts();
            }

            //Set up log
            loggerFactory.AddFile(Path.Combine(LogDir, $"Log_{DateTime.Now:yyyy-MM-dd}.txt"));
            app.UseHttpsRedirection();
            app.UseStaticFiles();
            app.UseSpaStaticFiles(new StaticFileOptions { RequestPath = "/ClientApp/build" });

            app.UseRouting();

            app.UseEndpoints(endpoints =>
            {
                // Conventional route for controllers without their own attribute routes.
                endpoints.MapControllerRoute("default", "{controller}/{action=Index}/{id?}");
            });


            // Registered last so it handles whatever earlier middleware and endpoints did not,
            // serving the single-page app.
            app.UseSpa(spa =>
            {
                spa.Options.SourcePath = "ClientApp";

                if (env.IsDevelopment())
                {
                    // In development, SPA requests are proxied to the React dev server started
                    // with the npm "start" script.
                    spa.UseReactDevelopmentServer(npmScript: "start");
                }
                else
                {
                    app.UseExceptionHandler("/error");
                }
            });
        }
    }
}
