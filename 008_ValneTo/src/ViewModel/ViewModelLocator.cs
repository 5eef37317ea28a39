/*
 * Builds a dependency-injection container when a ViewModelLocator is constructed and exposes view
 * models and the navigation service resolved from it. Every registration is a singleton, so
 * repeated reads of a property return the same instance for that locator. ViewModelLocatorHelper
 * fetches the locator stored in application resources under the key "Locator".
 */
using ValneTo.Interfaces;
using ValneTo.Managers;
using ValneTo.Services;
using TalreRia.Interfaces;
using TalreRia.Managers;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using System;
using System.Windows;

namespace ValneTo.ViewModel
{
    public class ViewModelLocator
    {
        public ViewModelLocator()
        {
            Services = ConfigureServices();
        }
        public IServiceProvider Services { get; }
        public MainViewModel MainPresentation => Services.GetService<MainViewModel>();
        public PasswordInputViewModel PasswordInputViewModelPresentation => Services.GetService<PasswordInputViewModel>();
        public DeployGroupViewModel DeployGroupPresentation => Services.GetService<DeployGroupViewModel>();
        public INavigationService NavigationService => Services.GetService<INavigationService>();

        private static IServiceProvider ConfigureServices()
        {
            var services = new ServiceCollection();
            services.AddSingleton<MainViewModel>();
            services.AddSingleton<DeployGroupViewModel>();
            services.AddSingleton<PasswordInputViewModel>();
            services.AddSingleton<IDispatcherService, DispatcherService>();
            services.AddSingleton<INavigationService, FrameNavigationService>();
            services.AddSingleton<ISettingManager, SettingManager>();

            // App.IsFake swaps in fake SCCM and file-download implementations, while the web API
            // manager registration is the same in both branches.
            if (App.IsFake)
            {
                services.AddSingleton<ICCWebApiManager, TalreRia.Managers.CCWebApiManager>();
                services.AddSingleton<ISccmFunctionManager, Fake.FakeSccmFunctionManager>();
                services.AddSingleton<IFileDownloader, FakeFileDownloader>();
            }
            else
            {
                services.AddSingleton<ICCWebApiManager, TalreRia.Managers.CCWebApiManager>();
                services.AddSingleton<ISccmFunctionManager, SccmFunctionManager>();
                services.AddSingleton<IFileDownloader, FileDownloader>();
            }

            // The provider is built from the registrations made so far, so every registration has
            // to come before this line.
            return services.BuildServiceProvider();
        }
    }

    public static class ViewModelLocatorHelper
    {
        public static ViewModelLocator GetViewModelLocator()
        {
            // The as cast yields null when the resource is missing or is of another type, so
            // callers have to check for null.
            return Application.Current.Resources["Locator"] as ViewModelLocator;
        }
    }
}
