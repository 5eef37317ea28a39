using MelnoLio.Interfaces;
using System;
using System.Windows;

namespace MelnoLio.Services
{
    public class DispatcherService : IDispatcherService
    {
        public bool Dispatch(Action action)
        {
            try
            {
                Application.Current.Dispatcher.Invoke(action);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
