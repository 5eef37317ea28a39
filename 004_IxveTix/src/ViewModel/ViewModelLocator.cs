/*
 * Builds the app's dependency injection container and exposes view models and navigation from it
 * for binding; ViewModelLocatorHelper finds the instance stored in application resources. Every
 * registration is a singleton, so within one locator each property returns the same object on
 * every read.
 */
using IxveTix.Services;
using TalreRia.Interfaces;
using System;
using TalreRia.Managers;
using Microsoft.Extensions.DependencyInjection;
using IxveTix.Fake;
using IxveTix.Interfaces;
using IxveTix.Managers;

namespace IxveTix.ViewModel
{
    public class ViewModelLocator
    {
        public IServiceProvider Services { get; }

        public ViewModelLocator()
        {
            // Each locator builds its own container, so a second instance would create its own
            // separate singletons.
            Services = ConfigureServices();
        }

        private static IServiceProvider ConfigureServices()
        {
            var services = new ServiceCollection();            
            services.AddSingleton<ISettingManager, SettingManager>();
                        
            services.AddSingleton<MainViewModel>();
            services.AddSingleton<DeployGroupViewModel>();
            services.AddSingleton<DistributionPointViewModel>();

            services.AddSingleton<IDispatcherService, DispatcherService>();

             services.AddSingleton<INavigationService, FrameNavigationService>();

            // App.IsFake is read once, when the container is built. It swaps in fake
            // implementations for the web API, SCCM and download services, and every other
            // registration stays the same.
            if (App.IsFake == true)
            {
                services.AddSingleton<ICCWebApiManager, FakeCCWebApiManager>();
                services.AddSingleton<ISccmFunctionManager, FakeSccmFunctionManager>();                                
                services.AddSingleton<IFileDownloader, FakeFileDownloader>();
            }
            else
            {
                services.AddSingleton<ICCWebApiManager, CCWebApiManager>();
                services.AddSingleton<ISccmFunctionManager, SccmFunctionManager>();                                
                services.AddSingleton<IFileDownloader, FileDownloader>();                                
            }
             return services.BuildServiceProvider();
        }

        public MainViewModel MainPresentation
        {
            get
            {
                // GetService returns null for a type that is not registered instead of throwing.
                return Services.GetService<MainViewModel>();
            }
        }

        public DeployGroupViewModel DeployGroupPresentation
        {
            get
            {
                return Services.GetService<DeployGroupViewModel>();
            }
        }

        public DistributionPointViewModel DistributionPointPresentation
        {
            get
            {
                return Services.GetService<DistributionPointViewModel>();
            }
        }

        public INavigationService NavigationService
        {
            get
            {
                return Services.GetService<INavigationService>();
            }
        }
    }

    public static class ViewModelLocatorHelper
    {
        public static ViewModelLocator GetViewModelLocator()
        {
            // The "as" cast yields null when the "Locator" resource is not a ViewModelLocator.
            return App.Current.Resources["Locator"] as ViewModelLocator;
        }
    }
}
