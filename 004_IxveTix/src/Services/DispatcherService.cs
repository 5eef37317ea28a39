/*
 * Runs an action synchronously on the WPF application's dispatcher and reports any exception,
 * including one from the action, as false.
 */
using IxveTix.Interfaces;
using System;
using System.Windows;

namespace IxveTix.Services
{
    public class DispatcherService : IDispatcherService
    {
        public bool Dispatch(Action action)
        {
            try
            {
                App.Current.Dispatcher.Invoke(action);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
