/*
 * A team-picker page that gets its view model from the service locator, seeds it with the
 * organisation and the one existing team, relays the view model's pick event to page subscribers,
 * and loads teams for the sport each time the page appears.
 */
using System;
using System.Threading.Tasks;
using CommonServiceLocator;
using SynoNo.Core.EventArgs.Team;
using SynoNo.ViewModels.Modal;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SynoNo.Pages.Picker
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SelectTeam : ContentPage
    {
        private readonly string _sport;

        public event EventHandler<TeamsPickedArgs> TeamsPicked;

        private readonly SelectTeamViewModel _vm;

        public SelectTeam(int organisationId, int existingTeamPkId, string sport)
        {
            _sport = sport;
            InitializeComponent();

            _vm = ServiceLocator.Current.GetInstance<SelectTeamViewModel>();
            _vm.SelectedTeamIds = new[] {existingTeamPkId};
            _vm.OrganisationId = organisationId;
            // Subscribers receive the view model as sender, not this page.
            _vm.TeamsPicked += (sender, args) => { TeamsPicked?.Invoke(sender, args); };

            BindingContext = _vm;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Loading runs on a thread-pool task that is not awaited, so OnAppearing returns at
            // once.
            Task.Run(async () => { await _vm.LoadTeamsAsync(_sport); });
        }
    }
}
