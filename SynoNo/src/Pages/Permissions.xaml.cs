/*
 * Builds the permissions page, binds it to a view model resolved from the service locator, and
 * re-raises that view model's Closed event as the page's own.
 */
using System;
using CommonServiceLocator;
using Flex.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SynoNo.ViewModels;

namespace SynoNo.Pages
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class Permissions : ContentPage
	{
		public event EventHandler Closed;

		public Permissions()
		{
			InitializeComponent();

			var viewModel = ServiceLocator.Current.GetInstance<PermissionsViewModel>();
			// Passes the view model's sender through, so handlers of the page's Closed event
			// receive the view model rather than the page.
			viewModel.Closed += (sender, args) => Closed?.Invoke(sender, args);
			BindingContext = viewModel;
		}
	}
}
