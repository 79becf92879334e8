/*
 * Shared base for the app's view models that holds the navigation and dialog services, a loading
 * flag with its inverse, and a title, each raising change notifications through BindableModel.
 * Subclasses override Init, which InitCommand runs. They wrap fallible work in ErrorWrapper or
 * ErrorWrapperAsync, which turn any exception into an alert carrying its message and then clear
 * IsLoading. Setting IsLoading to true is left to callers; the wrappers only reset it, on success
 * and on failure alike.
 */
using System;
using System.Security;
using System.Threading.Tasks;
using SynoNo.Api.Execptions;
using SynoNo.Core.Abstractions;
using SynoNo.Core.Models;
using SynoNo.Services;
using Xamarin.Forms;

namespace SynoNo.ViewModels
{
    public abstract class BaseViewModel : BindableModel
    {
        protected readonly INavigationService NavigationService;
        protected readonly IDialogService DialogService;

        private bool      _isLoading;
        private string _title;

        protected BaseViewModel(INavigationService navigationService, IDialogService dialogService)
        {
            NavigationService = navigationService;
            DialogService      = dialogService;
        }

        /// <summary>
        /// Each read of this property builds a new Command around Init. The default Init completes
        /// at once, so executing it does nothing unless a subclass overrides Init.
        /// </summary>
        public Command InitCommand => new Command(async () => { await Init(); });

        protected virtual Task Init()
        {
            return Task.FromResult(0);
        }
        
        /// <summary>
        /// Synchronous variant: every exception ends in an alert titled Error with the exception
        /// message. The alert task is started but not awaited, so this method returns, and
        /// IsLoading is cleared, before the dialog is dismissed.
        /// </summary>
        protected void ErrorWrapper(Action action)
        {
            try
            {
                action();
            }
            catch (ApiException apiException)
            {
                DialogService.AlertAsync("Error", apiException.Message, "OK");
            }
            catch (ApplicationException appException)
            {
                DialogService.AlertAsync("Error", appException.Message, "OK");
            }
            catch (SecurityException securityException)
            {
                DialogService.AlertAsync("Error", securityException.Message, "OK");
            }
            catch (Exception exception)
            {
                DialogService.AlertAsync("Error", exception.Message, "OK");
            }
            finally
            {
                IsLoading = false;
            }
        }

        /// <summary>
        /// Async variant: ApiException, ApplicationException and SecurityException each get their
        /// own alert title and sit before the Exception catch-all, which takes everything else.
        /// Each alert is awaited, so IsLoading is cleared only after the user closes the dialog.
        /// </summary>
        protected async Task ErrorWrapperAsync(Func<Task> action)
        {
            try
            {
                await action();
            }
            catch (ApiException apiException)
            {
                await DialogService.AlertAsync("API Error", apiException.Message, "OK");
            }
            catch (ApplicationException appException)
            {
                await DialogService.AlertAsync("Application Error", appException.Message, "OK");
            }
            catch (SecurityException securityException)
            {
                await DialogService.AlertAsync("Security Error", securityException.Message, "OK");
            }
            catch (Exception exception)
            {

                await DialogService.AlertAsync("Error", exception.Message, "OK");
            }
            finally
            {
                IsLoading = false;
            }
        }

        public bool IsNotLoading => !IsLoading;

        public bool IsLoading
        {
            get => _isLoading;

            set
            {
                // Equal values are skipped so no redundant notifications go out. A real change
                // also notifies IsNotLoading, which has no field of its own and is computed from
                // this flag.
                if (_isLoading == value) return;
                _isLoading = value;
                OnPropertyChanged();
                OnPropertyChanged(nameof(IsNotLoading));
            }
        }

        public string Title
        {
            get => _title;
            set
            {
                // The comparison is ordinal, so a title that differs only in letter case counts as
                // a change and raises a notification.
                if (string.Equals(_title, value, StringComparison.Ordinal)) return;
                _title = value;
                OnPropertyChanged();
            }
        }

    }
}
