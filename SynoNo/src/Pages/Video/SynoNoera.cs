/*
 * Shows a page with its navigation bar hidden that broadcasts a rotation-change message when
 * constructed and resolves highlight and navigation services from the global service locator. It
 * keeps the device screen awake only while it is visible, and reports closing to subscribers
 * through the Close event raised by OnClose.
 */
using SynoNo.Abstractions;
using SynoNo.Core;
using SynoNo.Data.Managers;
using System;
using SynoNo.Extensions;
using Plugin.MediaManager;
using Plugin.MediaManager.Abstractions.Enums;
using Xamarin.Forms;
using Xamarin.Essentials;
using SynoNo.Services;

namespace SynoNo.Pages.Video
{
    public class SynoNoera : ContentPage, IRotate
    {
        IHighlightManager _highlightManager;
        public IHighlightManager HighlightManager
        {
            get => _highlightManager;
            private set
            {
                // Equality guard skips a PropertyChanged notification when the same instance is
                // assigned again.
                if (Equals(_highlightManager, value))
                {
                    return;
                }

                _highlightManager = value;
                OnPropertyChanged();
            }
        }

        INavigationService _navigationService;
        public INavigationService NavigationService
        {
            get => _navigationService;
            private set
            {
                if (Equals(_navigationService, value))
                {
                    return;
                }

                _navigationService = value;
                OnPropertyChanged();
            }
        }

        public SynoNoera()
        {
            this.SetHasNavigationBar(false);

            // This page instance is sent as the message sender.
            MessagingCenter.Send(this, MessagingKeys.ChangeRotation);

            HighlightManager = CommonServiceLocator.ServiceLocator.Current.GetInstance<IHighlightManager>();
            NavigationService = CommonServiceLocator.ServiceLocator.Current.GetInstance<INavigationService>();
        }

        public event EventHandler<Core.EventArgs.SynoNoera.CloseReason> Close;

        public void OnClose(Core.EventArgs.SynoNoera.CloseReason reason)
        {
            // With no subscribers attached, OnClose does nothing.
            Close?.Invoke(this, reason);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Turned on when shown and off in OnDisappearing, which also clears any keep-awake
            // setting made elsewhere.
            if (!Xamarin.Essentials.DeviceDisplay.KeepScreenOn)
            {
                Xamarin.Essentials.DeviceDisplay.KeepScreenOn = true;
            }
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            if (Xamarin.Essentials.DeviceDisplay.KeepScreenOn)
            {
                Xamarin.Essentials.DeviceDisplay.KeepScreenOn = false;
            }
        }
        /// <summary>
        /// For IRotate: every orientation except upside-down.
        /// </summary>
        public Orientation SupportedOrientation => Orientation.AllButUpsideDown;
    }
}
