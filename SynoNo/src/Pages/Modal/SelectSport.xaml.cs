/*
 * Modal page that hands an organisation id and existing team id to a sport-selection view model
 * and re-raises its TeamsPicked event to the page's subscribers.
 */
using System;
using System.Threading.Tasks;
using SynoNo.Core.EventArgs.Team;
using SynoNo.ViewModels.Modal;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SynoNo.Pages.Modal {
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class SelectSport {
		readonly SelectSportViewModel _vm;

		public SelectSport(int organisationId, int existingTeamPkId) {
			InitializeComponent();
			
			_vm = CommonServiceLocator.ServiceLocator.Current.GetInstance<SelectSportViewModel>();
			_vm.ExistingTeamId = existingTeamPkId;
			_vm.OrganisationId = organisationId;
			// Forwards the view model's sender unchanged, so handlers receive the view model
			// rather than this page as sender.
			_vm.TeamsPicked += (sender, args) => TeamsPicked?.Invoke(sender, args);
			BindingContext = _vm;
		}

		public event EventHandler<TeamsPickedArgs> TeamsPicked;

		protected override void OnAppearing() {
			base.OnAppearing();
			// Runs Load on a thread-pool thread each time the page appears.
			Task.Run(() => { _vm.Load(); });
		}
	}
}
