/*
 * Configures the ASP.NET Core host: MVC with an HTTPS-requiring filter and a custom JSON input
 * formatter placed first, a hosted long-running service, a singleton background task queue sized
 * from configuration, and the request pipeline. One configuration flag, read once in the
 * constructor, turns response compression on in both the service registration and the pipeline, so
 * the two always agree. Requests then pass through compression, the user-agent and basic-auth
 * middlewares, routing and the controller endpoints, in that order.
 */
#region

using System;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.ResponseCompression;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Briretec.Mos.Server.Formatters;
using Briretec.Mos.Server.Middlewares;
using Briretec.Mos.Server.Services;

#endregion

namespace Briretec.Mos.Server
{
    // Define middlewares order.
    internal class MonAspCoreStartup
    {
        private readonly bool _enableCompression;

        public MonAspCoreStartup(IConfiguration configuration, Microsoft.AspNetCore.Hosting.IWebHostEnvironment hostingEnvironment)
        {
            Configuration = configuration;

            // GetValue<bool> yields false for a missing key, so compression is off unless it is
            // configured.
            _enableCompression = Configuration.GetValue<bool>("MonIniFile.EnableCompression");
        }

        // This method gets called by the runtime. Use this method to add services to the container.
        public void ConfigureServices(IServiceCollection services)
        {
            services.Configure<MvcOptions>(options => { options.Filters.Add(new RequireHttpsAttribute()); });

            if (_enableCompression)
            {
                services.AddResponseCompression(
                    o => { o.EnableForHttps = true; }
                );
            }


            services.AddRouting();

            // Index 0 makes MVC try this formatter before the built-in input formatters.
            services.AddMvc(o => { o.InputFormatters.Insert(0, new MonJsonInputFormatter()); });

            services.AddHostedService<MonLongRunningService>();
            // A missing key yields 0, which is passed to the queue constructor unchanged.
            var queueMaxSize = Configuration.GetValue<int>("MonIniFile.BackgroundTaskQueueMaxSize");
            services.AddSingleton(s => new MonBackgroundTaskQueue(queueMaxSize));
        }

        // This method gets called by the runtime. Use this method to configure the HTTP request pipeline.

        public void Configure( IApplicationBuilder app, Microsoft.AspNetCore.Hosting.IWebHostEnvironment env, Microsoft.Extensions.Hosting.IHostApplicationLifetime applicationLifetime )
        {
            if( env.IsDevelopment( ) )
                app.UseDeveloperExceptionPage( );

            if (_enableCompression)
            {
                app.UseResponseCompression();
            }

            // Registered before routing, so these two run for every request, whether or not it
            // matches a controller route.
            app.UseMiddleware<MonUserAgentMiddleware>();
            app.UseMiddleware<MonBasicAuthMiddleware>();

            // Routing
            app.UseRouting();

            app.UseEndpoints( endpoints =>
                              {
                                  // With these defaults an empty path goes to the Home
                                  // controller's Index action.
                                  endpoints.MapControllerRoute( "default", "{controller=Home}/{action=Index}" );
                              }
                            );
        }

        public IConfiguration Configuration { get; private set; }
    }
}
