/*
 * Asks the platform permission plugin for a single permission and reports whether it ended up
 * granted. It checks the current status and requests the permission when it is not granted.
 * Through the injected dialog service it shows alerts on the main thread when a rationale is
 * expected or the outcome is a definite refusal. Any exception from the plugin yields false.
 */
using System;
using System.Threading.Tasks;
using SynoNo.Core.Abstractions;
using SynoNo.Helpers;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using Xamarin.Forms;

namespace SynoNo.Managers
{
    public class PermissionManager : IPermissionManager
    {
        private readonly IDialogService _dialogService;

        public PermissionManager(IDialogService dialogService)
        {
            _dialogService = dialogService;
        }
        public async Task<bool> GetPermissionAsync(Permission permission)
        {
            try
            {
                var status = await CrossPermissions.Current.CheckPermissionStatusAsync(permission);
                if (status != PermissionStatus.Granted)
                {
                    // When the platform says a rationale should be shown, an alert is queued on
                    // the main thread without being awaited, so the request below runs while that
                    // alert may still be open.
                    if (await CrossPermissions.Current.ShouldShowRequestPermissionRationaleAsync(permission))
                    {
                        Device.BeginInvokeOnMainThread(async () =>
                        {
                            await _dialogService.AlertAsync("Permission required", $"This app needs permission to {permission}. Please open you phones settings and allow access for SynoNo to access {permission}.", "OK");
                        });
                    }

                    try
                    {
                        // The request result replaces the status only if the returned map holds
                        // this permission; otherwise, or if the request throws, the earlier status
                        // is kept.
                        var requested = await CrossPermissions.Current.RequestPermissionsAsync(permission);
                        if (requested != null && requested.ContainsKey(permission))
                        {
                            status = requested[permission];
                        }
                    }
                    catch (Exception)
                    {
                    }

                }

                if (status == PermissionStatus.Granted)
                {
                    return true;
                }
                else if (status != PermissionStatus.Unknown)
                {
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        await _dialogService.AlertAsync("Permission Denied", $"This app needs permission to {permission}. Please adjust your settings.", "OK");
                    });
                }
            }
            catch (Exception)
            {
            }
            // Reached for every non-granted outcome and after any exception thrown by the checks.
            return false;
        }
    }
}
