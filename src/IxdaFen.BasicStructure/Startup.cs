/*
 * Registers the data layer and the services built on it in a dependency-injection container. Every
 * registration here is a singleton, so each data controller and service is created once and shared
 * by all consumers for the container's lifetime. The services get the data controllers they take
 * in their constructors from these same registrations. The collection is returned so calls can be
 * chained.
 */
using IxdaFen.BasicStructure.DataAccess.Controller;
using Serilog;
using Microsoft.Extensions.DependencyInjection;
using IxdaFen.BasicStructure.Services;
using IxdaFen.BasicStructure.Interfaces;

namespace IxdaFen.BasicStructure
{
    public static class Startup
    {
        private static ILogger Logger => global::Serilog.Log.Logger.ForContext(typeof(Startup));

        /// <summary>
        /// Must run on the collection before the provider is built, because the services'
        /// constructors need the data controllers registered here. The order of registrations
        /// within this method does not affect resolution.
        /// </summary>
        public static IServiceCollection AddDataAccess(this IServiceCollection services)
        {
            // The repository is the only data-layer type registered behind an interface. The data
            // controllers are registered as their concrete types, which is how the services here
            // request them.
            services.AddSingleton<ISqLiteRepository, SqLiteRepository>();
            services.AddSingleton<ParcelLockerSettingsDataController>();
            services.AddSingleton<BoxesDataController>();
            services.AddSingleton<BoxLightDataController>();
            services.AddSingleton<BoxInfoDetailsDataController>();
            services.AddSingleton<BoxClientStatisticDataController>();
            services.AddSingleton<StackLightDataController>();
            services.AddSingleton<StacksDataController>();
            services.AddSingleton<ControllersDataController>();
            services.AddSingleton<IntrusionsDataController>();
            services.AddSingleton<LocksDataController>();
            services.AddSingleton<ReasonDataController>();
            services.AddSingleton<SystemDataController>();
            services.AddSingleton<IssueReportsDataController>();
            services.AddSingleton<ProximitySensorControllersDataController>();
            services.AddSingleton<ProximitySensorsDataController>();

            // Services are registered by interface, so consumers resolve them through the
            // interface rather than the class.
            services.AddSingleton<IAddressLedStripService, AddressLedStripService>();
            services.AddSingleton<IBoxClientStatisticService, BoxClientStatisticService>();
            services.AddSingleton<IBoxInfoDetailsService, BoxInfoDetailsService>();
            services.AddSingleton<IBoxLightService, BoxLightService>();
            services.AddSingleton<IBoxService, BoxService>();
            services.AddSingleton<IControllersService, ControllersService>();
            services.AddSingleton<IIntrusionInfoService, IntrusionInfoService>();
            services.AddSingleton<IIntrusionService, IntrusionService>();
            services.AddSingleton<IIssueReportsService, IssueReportsService>();
            services.AddSingleton<ILockService, LockService>();
            services.AddSingleton<ILockerConfiguratorService, LockerConfiguratorService>();
            services.AddSingleton<IParcelLockerSettingsService, ParcelLockerSettingsService>();
            services.AddSingleton<IProximitySensorService, ProximitySensorService>();
            services.AddSingleton<IReasonService, ReasonService>();
            services.AddSingleton<IStackLightService, StackLightService>();
            services.AddSingleton<IStackService, StackService>();


            return services;
        }




    }
}
