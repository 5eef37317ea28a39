using MelnoLio.Fake;
using MelnoLio.Interfaces;
using MelnoLio.Managers;
using MelnoLio.Services;
using TalreRia.Interfaces;
using TalreRia.Managers;
using Microsoft.Extensions.DependencyInjection;
using System;
using System.Windows;

namespace MelnoLio.ViewModel
{
    public class ViewModelLocator
    {
        public ViewModelLocator()
        {
            Services = ConfigureServices();
        }
        public IServiceProvider Services { get; }

        public MainViewModel MainPresentation => Services.GetService<MainViewModel>();

        public DeployGroupViewModel DeployGroupPresentation => Services.GetService<DeployGroupViewModel>();

        public PasswordInputViewModel PasswordInputViewModelPresentation => Services.GetService<PasswordInputViewModel>();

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
            if (App.IsFake)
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

    }

    public static class ViewModelLocatorHelper
    {
        public static ViewModelLocator GetViewModelLocator()
        {
            var resources = Application.Current.Resources;
            return resources["Locator"] as ViewModelLocator;
        }
    }
}
