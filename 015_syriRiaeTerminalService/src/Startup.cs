using syriRia.eTerminalService.Cockpit;
using syriRia.eTerminalService.Configlayer;
using syriRia.eTerminalService.PartnerPortalConnector;
using syriRia.eTerminalService.Services.AppInsight;
using syriRia.eTerminalService.Services.SignalR.ClientAPI;
using syriRia.eTerminalService.Services.SignalR.LiveMonitor;
using syriRia.eTerminalService.Services.SignalR.SmartTV;
using Microsoft.ApplicationInsights.Extensibility;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.SignalR;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using System.Text.Json.Serialization;

namespace syriRia.eTerminalService
{
	public class Startup
	{
		public Startup(IConfiguration configuration)
		{
			Configuration = configuration;
		}

        public IConfiguration Configuration { get; }

        // This method gets called by the runtime. Use this method to add services to the container.
        public void ConfigureServices(IServiceCollection services)
		{
			services.Configure<TelemetryConfiguration>(o => 
			{
				o.DisableTelemetry = !Utility.AllowAppInsights();
				o.TelemetryInitializers.Add(mdAppInsightTelemetryInitializer.CurrentInstance);
			});
			// Incoming hub messages are capped at 1 MB, far above what the hub methods take, so a
			// client can't make the service buffer a payload of any size.
			services.Configure<HubOptions>(o => o.MaximumReceiveMessageSize = 1024 * 1024);
			services.AddControllers();
			services.AddSwaggerGen(sgen => sgen.IncludeXmlCommonWebComments());
			services.Configure<Microsoft.AspNetCore.Mvc.Razor.RazorViewEngineOptions>(o =>
			{
				o.ViewLocationExpanders.Add(new ViewLocationExpander());
			});

			services.AddControllersWithViews()
				.AddJsonOptions(options =>
				{
					// Enums travel as their names in JSON rather than numbers, both ways.
					options.JsonSerializerOptions.Converters.Add(new JsonStringEnumConverter());
				});

			services.AddSignalR();
		}

		// This method gets called by the runtime. Use this method to configure the HTTP request pipeline.
		public void Configure(IApplicationBuilder app, IWebHostEnvironment env)
		{
			// The developer exception page is only added with Swagger; the /error handler
			// registered after it still applies in every environment.
			if (Utility.AllowSwagger(env))
			{
				app.UseDeveloperExceptionPage();
				app.UseSwagger();
				app.UseSwaggerUI(c => c.SwaggerEndpoint("/swagger/v1/swagger.json", "eTerminalService v1"));
			}
			app.UseExceptionHandler($"/error");
			app.UseDefaultFiles();
            app.UseStaticFiles();
			// CORS and HTTPS redirection must sit before routing so preflight requests get their
			// headers before an endpoint is chosen.
			app.UseGatewayApi();

			app.UseRouting();
			app.UseAuthorization();
            // Runs between routing and endpoints, so it is in place before any controller or hub
            // is reached.
            app.UseSQLDatabase();
            app.UseEndpoints(endpoints =>
			{
				endpoints.MapControllers();
				endpoints.AddPartnerPortalConnectorModuleEndpoint();
				endpoints.AddClientAPIServiceModuleEndpoint();
				endpoints.AddSmartTVServiceModuleEndpoint();
				endpoints.AddLiveMonitorModuleEndpoint();
				endpoints.MapControllerRoute(
					name: "default",
					pattern: "{controller=Home}/{action=Index}/{id?}");
			});

			// The result is used without a null check, so AppContextService must be registered or
			// startup throws here.
			var telemetryExtender = app.ApplicationServices.GetService<AppContextService>();
			// The returned task is not awaited; startup continues while the service runs, and its
			// failures do not stop the pipeline.
			var t = telemetryExtender.RunAsync();
		}
		
	}
}
