/*
 * Runs the permission prompts when CloseCommand fires. Through IPermissionManager it requests
 * camera, microphone and photos, then storage on Android only, with a one-second pause after each
 * step. On physical devices it then registers for Firebase push notifications. Finally it records
 * completion under AppSettings.PermissionsCompleteKey in Preferences and raises Closed.
 */
using System;
using System.Threading.Tasks;
using SynoNo.Core;
using SynoNo.Managers;
using SynoNo.Services;
using Plugin.FirebasePushNotification;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace SynoNo.ViewModels
{
    public class PermissionsViewModel : BaseViewModel
    
    {
        private readonly IPermissionManager _permissionManager;
        private Command    _closeCommand;

        public PermissionsViewModel(INavigationService navigationService, DialogService dialogService, IPermissionManager permissionManager) : base(navigationService, dialogService)
        {
            _permissionManager = permissionManager;
            CloseCommand       =  new Command(async () => { await CloseAsync(); });
        }

        public Command CloseCommand
        {
            get => _closeCommand;
            set
            {
                if (Equals(_closeCommand, value)) return;
                _closeCommand = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// The results of the requests are not checked, so a denied permission still moves on to
        /// the next step. The pause after the storage step runs on every platform, so the delays
        /// alone add four seconds before Closed fires.
        /// </summary>
        private async Task CloseAsync()
        {
            // Camera
            await _permissionManager.GetPermissionAsync(Plugin.Permissions.Abstractions.Permission.Camera);
            await Task.Delay(1000);

            // Microphone
            await _permissionManager.GetPermissionAsync(Plugin.Permissions.Abstractions.Permission.Microphone);
            await Task.Delay(1000);

            // Photos
            await _permissionManager.GetPermissionAsync(Plugin.Permissions.Abstractions.Permission.Photos);
            await Task.Delay(1000);

            // Storage
            if(DeviceInfo.Platform == DevicePlatform.Android)
                await _permissionManager.GetPermissionAsync(Plugin.Permissions.Abstractions.Permission.Storage);
            await Task.Delay(1000);

            if (DeviceInfo.DeviceType == DeviceType.Physical)
                await CrossFirebasePushNotification.Current.RegisterForPushNotifications();


            // The flag is written only after every earlier step has completed. An exception before
            // this point leaves it unset and Closed unraised.
            Preferences.Set(AppSettings.PermissionsCompleteKey, true);
            Closed?.Invoke(this, EventArgs.Empty);
        }

        public event EventHandler Closed;
    }
}
