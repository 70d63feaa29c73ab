/*
 * Extension methods that wire the service's hosting: Swagger XML comments, MailKit mail, FHIR and
 * Application Insights registration, a CORS policy, HTTPS middleware, Kestrel listen endpoints,
 * and binding of configuration sections to option objects. The IServiceCollection helpers build a
 * short-lived service provider only to reach IConfiguration. They then register the section for
 * the options pattern and also return a separately bound copy for use during registration.
 * UseGatewayApi applies the "CorsPolicy" that AddCorsOptions registers through AddGatewayApi.
 * AddURLOptions and GetServiceListenURL read the same AppOptions port and HTTPS flag, so the
 * logged URL matches the Kestrel binding.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Microsoft.ApplicationInsights.AspNetCore.Extensions;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Server.Kestrel.Core;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using syriRia.eTerminalService.Options;
using syriRia.eTerminalService.Services.AppInsight;
using syriRia.eTerminalService.Services.FhirService;
using syriRia.eTerminalService.Services.MailService;
using Devity.NETCore.MailKit.Extensions;
using SignalRSwaggerGen;
using Swashbuckle.AspNetCore.SwaggerGen;
using System.IO;

namespace syriRia.eTerminalService
{
	public static class StartupExtensions
	{
		public static void IncludeXmlCommonWebComments(this SwaggerGenOptions c)
		{
			// The XML file is looked for only in the application base directory, joined with a
			// backslash; when it is absent, Swagger still runs, just without XML descriptions.
			var xmlPathPublish = $"{AppDomain.CurrentDomain.BaseDirectory}\\eTerminalService.xml";

			if (File.Exists(xmlPathPublish))
			{
				c.IncludeXmlComments(xmlPathPublish);
			}
		}

		/// <summary>
		/// Mirrors the Swagger overload for the SignalR hub documentation, using the same XML file
		/// and the same skip-if-missing rule.
		/// </summary>
		public static void IncludeXmlCommonWebComments(this SignalRSwaggerGenOptions c)
		{
			var xmlPathPublish = $"{AppDomain.CurrentDomain.BaseDirectory}\\eTerminalService.xml";

			if (File.Exists(xmlPathPublish))
			{
				c.UseXmlComments(xmlPathPublish);
			}
		}

		public static IServiceCollection AddApplicationMailKit(this IServiceCollection builder)
		{
			// The MailKit section is read once here; later changes to the section don't reach the
			// options already handed to UseMailKit.
			var mailKitOptions = builder.GetOrCreateAppMailKitOptions();
			builder.AddMvc();

			builder.AddMailKit(b =>
			{
				b.UseMailKit(mailKitOptions);
			});

			builder.AddSingleton<AppMailService>();
			return builder;
		}

		public static IServiceCollection AddFhir(this IServiceCollection builder)
		{
			builder.AddSingleton<FhirService>();
			return builder;
		}

		public static IServiceCollection AddApplicationInsightsTelemetry(this IServiceCollection builder, IWebHostBuilder hostBuilder)
		{
			var appInsightsOptions = builder.GetOrCreateApplicationInsightsOptions();
			ApplicationInsightsServiceOptions aiOptions = new ApplicationInsightsServiceOptions();
			// Every module flag takes the same AllowAppInsights() result, so telemetry collection
			// is switched on or off as a whole, never per module.
			aiOptions.EnableActiveTelemetryConfigurationSetup = Utility.AllowAppInsights();
			aiOptions.EnableAdaptiveSampling = Utility.AllowAppInsights();
			aiOptions.EnableAppServicesHeartbeatTelemetryModule = Utility.AllowAppInsights();
			aiOptions.EnableAuthenticationTrackingJavaScript = Utility.AllowAppInsights();
			aiOptions.EnableAzureInstanceMetadataTelemetryModule = Utility.AllowAppInsights();
			aiOptions.EnableDebugLogger = Utility.AllowAppInsights();
			aiOptions.EnableDependencyTrackingTelemetryModule = Utility.AllowAppInsights();
			aiOptions.EnableDiagnosticsTelemetryModule = Utility.AllowAppInsights();
			aiOptions.EnableEventCounterCollectionModule = Utility.AllowAppInsights();
			aiOptions.EnableHeartbeat = Utility.AllowAppInsights();
			aiOptions.EnablePerformanceCounterCollectionModule = Utility.AllowAppInsights();
			aiOptions.EnableQuickPulseMetricStream = Utility.AllowAppInsights();
			aiOptions.EnableRequestTrackingTelemetryModule = Utility.AllowAppInsights();
			aiOptions.ConnectionString = appInsightsOptions.ConnectionString;
			// The shared initializer instance is registered as IMDTelemetryExtender, so injected
			// consumers and the TelemetryConfiguration setup in Startup work on one object.
			builder.AddSingleton<IMDTelemetryExtender>(mdAppInsightTelemetryInitializer.CurrentInstance).AddETerminalBackgroundService<AppInsightStatusService>().AddApplicationInsightsTelemetry(aiOptions);
			return builder;
		}

		public static IServiceCollection AddGatewayApi(this IServiceCollection builder, IWebHostBuilder hostBuilder)
		{
			var appOptions = builder.GetOrCreateAppOptions();

			builder.AddCorsOptions(appOptions);

			return builder;
		}

		public static IApplicationBuilder UseGatewayApi(this IApplicationBuilder app)
		{
			var appOptions = app.GetOrCreateAppOptions();

			// HSTS and HTTPS redirection are added only when UseHttps is set; CORS is applied in
			// either case.
			if (appOptions.UseHttps)
			{
				app.UseHsts();
				app.UseHttpsRedirection();
			}

			app.UseCors("CorsPolicy");
			return app;
		}

		private static IServiceCollection AddCorsOptions(this IServiceCollection services, AppOptions options)
		{
			// Three fixed headers plus the name of every property in this assembly marked
			// [FromHeader]; the PropertyInfo name is used, not any name given in the attribute.
			var headerActions = new List<string> { "Content-Type", "x-requested-with", "x-signalr-user-agent" };
			var headerParams = Assembly.GetExecutingAssembly()
			.DefinedTypes
			.SelectMany(x => x.GetProperties().Where(prop => prop.IsDefined(typeof(FromHeaderAttribute), false)))
			.Select(x => x.Name)
			.ToArray();
			// Origins are compared exactly as written between commas, with no trimming, so the
			// configured list must not contain spaces after the commas.
			var allowedOrigins = options.AllowedOrigins.Split(',');
			var totalHeaders = new List<string>(headerActions);
			totalHeaders.AddRange(headerParams);
			services.AddCors(a =>
			{
				a.AddPolicy("CorsPolicy", builder => builder
					.WithHeaders(totalHeaders.ToArray())
					.AllowAnyMethod()
					.AllowCredentials()
					.SetIsOriginAllowed((requestedOrigin) =>
					{
						var allowed = false;
						// A single "*" entry admits every origin. Otherwise the requested origin
						// must equal one entry in full, scheme and port included, ignoring case
						// only.
						if (allowedOrigins.Any(origin => string.Equals("*", origin)))
						{
							allowed = true;
						}
						else
						{
							allowed = allowedOrigins
					.Where(x => x.Equals(requestedOrigin, StringComparison.OrdinalIgnoreCase))
					.Any();
						}

						return allowed;
					}));
			});
			return services;
		}

		public static string GetServiceListenURL(this IConfiguration config, ILogger log)
		{
			// Starts as null, so a failure anywhere below makes the method log the exception and
			// return null instead of throwing.
			string result = default;
			try
			{
				var opts = config.GetAppOptions();

				string scheme = opts.UseHttps ? "https://" : "http://";
				string validtedListenAllowed;

				if (opts.ListenDNS == "*") //IP Case
				{
					validtedListenAllowed = Utility.GetLocalIP();
				}
				else //DNS Case
				{
					validtedListenAllowed = opts.ListenDNS;
				}

				result = $"{scheme}{validtedListenAllowed}:{opts.ListenPort}";
			}
			catch (Exception e)
			{
				log.LogError(e, "Base URL could not be generated");
			}
			finally
			{
				// Logs the generated URL only on success; the failure path has already logged an
				// error.
				if (!string.IsNullOrEmpty(result))
				{
					log.LogInformation($"Generated BASEURL: {result}");
				}
			}
			return result;
		}

		public static KestrelServerOptions AddURLOptions(this KestrelServerOptions options)
		{
			IConfiguration config = options.ApplicationServices.GetService<IConfiguration>();
			AppOptions appOptions = config.GetAppOptions();

			// Every branch listens on all IPs at ListenPort. The certificate source is chosen in
			// order: the certificate store, then an existing file at SSLCertPath, then Kestrel's
			// default certificate.
			if (appOptions.UseHttps)
			{
				if (appOptions.LoadCertFromStore)
				{
					options.ListenAnyIP(appOptions.ListenPort, lOptions =>
					{
						lOptions.UseHttps(appOptions.Store_StoreName, appOptions.Store_CertSubjectName, appOptions.Store_AllowSelfSignedCerts, appOptions.Store_StoreLocation);
					});
				}
				else if (!string.IsNullOrEmpty(appOptions.SSLCertPath) && System.IO.File.Exists(appOptions.SSLCertPath))
				{
					// An empty password selects the file-only overload, for certificates stored
					// without a password.
					if (!string.IsNullOrEmpty(appOptions.SSLCertPassword))
					{
						options.ListenAnyIP(appOptions.ListenPort, lOptions =>
						{
							lOptions.UseHttps(appOptions.SSLCertPath, appOptions.SSLCertPassword);
						});
					}
					else
					{
						options.ListenAnyIP(appOptions.ListenPort, lOptions =>
						{
							lOptions.UseHttps(appOptions.SSLCertPath);
						});
					}
				}
				else
				{
					// Reached when the store is off and SSLCertPath is empty or names a missing
					// file; the configured path is then ignored.
					options.ListenAnyIP(appOptions.ListenPort, lOptions =>
					{
						lOptions.UseHttps();
					});
				}
			}
			else
			{
				options.ListenAnyIP(appOptions.ListenPort);
			}
			return options;
		}

		private static AppMailKitOptions GetOrCreateAppMailKitOptions(this IServiceCollection builder)
		{
			// The temporary provider is disposed at the end of the using block; only the
			// IConfiguration read from it is used.
			using (var sp = builder.BuildServiceProvider())
			{
				IConfiguration config = sp.GetService<IConfiguration>();
				// Registers the section so that IOptions<AppMailKitOptions> resolves later. The
				// object returned below is a snapshot taken at registration time.
				builder.Configure<AppMailKitOptions>(config.GetSection("MailKit"));
				AppMailKitOptions options = new AppMailKitOptions();
				config.GetSection("MailKit").Bind(options);
				return options;
			}
		}
		private static ApplicationInsightsOptions GetOrCreateApplicationInsightsOptions(this IServiceCollection builder)
		{
			using (var sp = builder.BuildServiceProvider())
			{
				IConfiguration config = sp.GetService<IConfiguration>();
				builder.Configure<ApplicationInsightsOptions>(config.GetSection("ApplicationInsights"));
				ApplicationInsightsOptions options = new ApplicationInsightsOptions();
				config.GetSection("ApplicationInsights").Bind(options);
				return options;
			}
		}

		private static AppOptions GetOrCreateAppOptions(this IServiceCollection builder)
		{
			using (var sp = builder.BuildServiceProvider())
			{
				IConfiguration config = sp.GetService<IConfiguration>();
				builder.Configure<AppOptions>(config.GetSection("AppOptions"));
				AppOptions options = new AppOptions();
				config.GetSection("AppOptions").Bind(options);
				return options;
			}
		}

		private static AppOptions GetOrCreateAppOptions(this IApplicationBuilder builder)
		{
			// Reads from the built application services and registers nothing, unlike the
			// IServiceCollection overload.
			IConfiguration config = builder.ApplicationServices.GetService<IConfiguration>();
			return config.GetAppOptions();
		}

		public static AppOptions GetAppOptions(this IConfiguration configuration)
		{
			// Returns a new instance on each call; keys missing from the section leave the
			// AppOptions defaults unchanged.
			AppOptions result = new AppOptions();
			configuration.GetSection("AppOptions").Bind(result);
			return result;
		}

		public static BehaviorOptions GetBehaviorOptions(this IConfiguration configuration)
		{
			BehaviorOptions result = new BehaviorOptions();
			// Binds from the "SystemOptions" section, whose name differs from the type name.
			configuration.GetSection("SystemOptions").Bind(result);
			return result;
		}
	}
}
