/*
 * Builds the Autofac container for the app and installs it as the global service locator. Settings
 * come from Application.Current.Properties, so the app object must already exist. Services are
 * single instances, while view models get a new instance at each resolve. After the build, the
 * database connection is opened before any table initialiser runs. The tables need that
 * connection, so reversing the order would break them.
 */
using System.Collections.Generic;
using Autofac;
using Autofac.Extras.CommonServiceLocator;
using CommonServiceLocator;
using Plugin.Media;
using Plugin.Share;
using Xamarin.Forms;
using DriverApp.Data;
using DriverApp.Providers;
using DriverApp.Services;
using DriverApp.ViewModels;

namespace DriverApp.Configuration
{
    // The container with the app's services and view models, settings read from Application.Current.Properties
    public static class IoC
    {
        public static IContainer Initialise()
        {
            var builder = new ContainerBuilder();

            // A missing DBPath setting passes null, and PlatformProvider then falls back to its
            // default file.
            builder.RegisterInstance(new PlatformProvider(Setting("DBPath"))).As<IPlatformProvider>();
            builder.RegisterType<LoadingService>().As<ILoadingService>().SingleInstance();
            builder.RegisterType<DatabaseService>().As<IDatabaseService>().SingleInstance();
            // One shared instance serves both interfaces, so the initialiser loop below reaches
            // the same table that the services use.
            builder.RegisterType<PickupTable>().As<IPickupTable>().As<IDatabaseTableInitialiser>().SingleInstance();
            // OnActivating runs once because of SingleInstance, so both settings are read only at
            // first resolve.
            builder.RegisterType<RoutesService>().As<IRoutesService>().SingleInstance()
                .OnActivating(e =>
                {
                    e.Instance.ScheduleLocation = Setting("ScheduleLocation");
                    e.Instance.DispatcherId = Setting("DispatcherId");
                });
            builder.RegisterInstance(CrossMedia.Current);
            builder.RegisterInstance(CrossShare.Current);

            builder.RegisterType<LoginViewModel>();
            builder.RegisterType<PickVanViewModel>();
            builder.RegisterType<MainTabViewModel>();
            builder.RegisterType<StopsListViewModel>();
            builder.RegisterType<StopsMapViewModel>();
            builder.RegisterType<SideMenuViewModel>();
            builder.RegisterType<CollectInfoViewModel>();

            var container = builder.Build();

            container.Resolve<IDatabaseService>().Initialise();
            // Each registered table initialiser runs here, after the connection exists.
            foreach (var table in container.Resolve<IEnumerable<IDatabaseTableInitialiser>>())
                table.Initialise();

            var locator = new AutofacServiceLocator(container);
            ServiceLocator.SetLocatorProvider(() => locator);
            return container;
        }

        private static string Setting(string key)
        {
            object value;
            // A missing key or a non-string value both give null.
            return Application.Current.Properties.TryGetValue(key, out value) ? value as string : null;
        }
    }
}
