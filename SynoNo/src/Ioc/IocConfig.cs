/*
 * Builds the Autofac container once and publishes it through the common service locator, so later
 * code resolves stores, services, managers and view models from it. Registrations without
 * SingleInstance hand out a new instance on each resolve, while the device id service, display
 * service, HTTP wrapper, API client and in-app billing are shared. Platform-specific services come
 * from Xamarin.Forms DependencyService at resolve time, and plugin singletons are wrapped in
 * factory registrations. Initalize must run before any ServiceLocator lookup, and calling it again
 * replaces the provider with a new container.
 */
using Autofac;
using Autofac.Extras.CommonServiceLocator;
using CommonServiceLocator;
using SynoNo.Api.Client;
using SynoNo.Core.Abstractions;
using SynoNo.Data.Abstractions;
using System.Reflection;
using SynoNo.Core;
using SynoNo.Data.Managers;
using SynoNo.Data.Stores;
using SynoNo.Managers;
using SynoNo.Services;
using Plugin.InAppBilling;
using Plugin.InAppBilling.Abstractions;
using Plugin.LatestVersion;
using Plugin.LatestVersion.Abstractions;
using ILatestVersion = Plugin.LatestVersion.Abstractions.ILatestVersion;

namespace SynoNo.Ioc
{
    public static class IocConfig
    {
        public static void Initalize()
        {
            var builder = new ContainerBuilder();
            // Captured here so the assembly scan for view models at the end covers this assembly's
            // types.
            var assembly = Assembly.GetExecutingAssembly();

            //Stores
            builder.RegisterType<OrganisationStore>()
                   .As<IOrganisationStore>();

            builder.RegisterType<HighlightStore>()
                   .As<IHighlightStore>();

            builder.RegisterType<HighlightQueueStore>()
                   .As<IHighlightQueueStore>();

            builder.RegisterType<SettingsStore>()
                   .As<ISettingsStore>();

            builder.RegisterType<HighlightTagStore>()
                   .As<IHighlightTagStore>();

            builder.RegisterType<TagStore>()
                   .As<ITagStore>();

            builder.RegisterType<PurchaseStore>()
                   .As<IPurchaseStore>();

            builder.RegisterType<TeamStore>()
                   .As<ITeamStore>();

            builder.RegisterType<VersionStore>()
                .As<IVersionStore>();

            // Services
            builder.RegisterType<DeviceIdService>()
                   .As<IDeviceIdService>()
                   .SingleInstance();

            // Navigation is per dependency, so each consumer gets its own NavigationService
            // instance.
            builder.RegisterType<NavigationService>()
                   .As<INavigationService>();

            builder.RegisterType<VersionManager>()
                .As<IVersionManager>();

            // Registered as itself and also under IDialogService, so the concrete type can be
            // injected too; each resolve creates a fresh instance.
            builder.RegisterType<DialogService>()
                   .AsSelf();

            builder.RegisterType<DialogService>()
                   .As<IDialogService>();

            builder.RegisterType<ShareService>()
                   .As<IShareService>();

            // One shared display service, resolvable only by its concrete type.
            builder.RegisterType<DeviceDisplayService>()
                   .AsSelf()
                   .SingleInstance();

            builder.RegisterType<ConnectivityService>()
                   .As<IConnectivity>();

            builder.RegisterType<MessageHub>()
                   .As<IMessageHub>();

            // A factory is used because HttpWrapper also needs the API domain from AppSettings,
            // which the container cannot supply. Its other three arguments are resolved from the
            // container, so IConnectivity, IMessageHub and IDeviceIdService must be registered in
            // it.
            builder.Register(c =>
            {
                return new HttpWrapper(c.Resolve<IConnectivity>(),
                c.Resolve<IMessageHub>(),
                AppSettings.SportyApiDomain,
                c.Resolve<IDeviceIdService>());
            })
            .As<IHttpWrapper>()
            .SingleInstance();

            // Returns the plugin's current instance on each resolve instead of letting Autofac
            // construct one.
            builder.Register(c =>
                {
                    return CrossLatestVersion.Current;
                })
                .As<ILatestVersion>();

            // A single API client serves the whole app lifetime, sharing the singleton HTTP
            // wrapper.
            builder.RegisterType<SportyApi>()
                .As<ISportyApi>()
                .SingleInstance();

            builder.RegisterType<AccountService>()
                .As<IAccountService>();

            builder.RegisterType<PurchaseService>()
                .As<IPurchaseService>();

            // Another IDialogService registration; Autofac resolves the most recent registration
            // for a service, and an IEnumerable<IDialogService> would contain every one.
            builder.RegisterType<DialogService>()
                .As<IDialogService>();

            builder.Register(c =>
                {
                    return CrossInAppBilling.Current;
                })
                .As<IInAppBilling>()
                .SingleInstance();

            // Looked up through Xamarin.Forms DependencyService on each resolve, so the platform
            // project supplies the implementation.
            builder.Register(c =>
                {
                    return Xamarin.Forms.DependencyService.Get<IVideoProcessor>();
                })
                .As<IVideoProcessor>();

            builder.Register(c =>
                {
                    return Xamarin.Forms.DependencyService.Get<IAdMobInterstitial>();
                })
                .As<IAdMobInterstitial>();

            builder.Register(c =>
                {
                    return Xamarin.Forms.DependencyService.Get<IKeyboardHelper>();
                })
                .As<IKeyboardHelper>();

            builder.RegisterType<HighlightManager>()
                .As<IHighlightManager>();

            builder.RegisterType<TagManager>()
                .As<ITagManager>();

            builder.RegisterType<TeamManager>()
                .As<ITeamManager>();

            builder.RegisterType<PermissionManager>()
                .As<IPermissionManager>();

            // Registers, as itself and per dependency, every type in this assembly whose name ends
            // in ViewModel, so view models need no individual lines; a class named otherwise is
            // not picked up.
            builder.RegisterAssemblyTypes(assembly)
                   .Where(t => t.Name.EndsWith("ViewModel"))
                   .AsSelf();

            var container = builder.Build();
            var csl = new AutofacServiceLocator(container);

            // The provider closure returns the same locator every time, which makes this container
            // the one behind ServiceLocator.Current.
            ServiceLocator.SetLocatorProvider(() => csl);
        }
    }
}
