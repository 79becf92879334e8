/*
 * Code-behind for an organisation search page. Text the user types into the suggestion box
 * triggers a background search on the view model. Submitting a chosen suggestion copies it into a
 * persistence Organisation, starts saving it and raises SelectedOrganisation. Each time the page
 * appears, the view model's offline check runs.
 */
using System;
using System.Threading.Tasks;
using CommonServiceLocator;
using dotMorten.Xamarin.Forms;
using SynoNo.Api.Response;
using SynoNo.Core.EventArgs.FindOrg;
using SynoNo.Data.PersistenceModels;
using SynoNo.ViewModels.Organisation;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SynoNo.Pages.Organisation
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FindOrganisation : ContentPage
    {
        private readonly FindOrganisationViewModel _vm;

        public FindOrganisation(bool popOnClose = false)
        {
            InitializeComponent();
            _vm = ServiceLocator.Current.GetInstance<FindOrganisationViewModel>();
            // Passed through so the view model knows how the page should close.
            _vm.PopOnClose = popOnClose;
            BindingContext = _vm;
        }

        /// <summary>
        /// Carries only the organisation's Id and Name, not its LogoUrl.
        /// </summary>
        public event EventHandler<SelectedOrganisation> SelectedOrganisation;

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            await _vm.OfflineCheckAsync();
        }

        private void OrganisationSearch_OnQuerySubmitted(AutoSuggestBox sender,
            AutoSuggestBoxQuerySubmittedEventArgs e)
        {
            // Submissions without a chosen suggestion, or with a suggestion that is not a
            // FindNameResponse, do nothing.
            if (e.ChosenSuggestion == null) return;
            if (!(e.ChosenSuggestion is FindNameResponse org)) return;
            var organisation = new Data.PersistenceModels.Organisation
            {
                Id = org.Id,
                Name = org.Name,
                LogoUrl = org.LogoUrl
            };
            OnSelectedOrganisation(organisation);
        }

        private void OnSelectedOrganisation(Data.PersistenceModels.Organisation organisation)
        {
            // The save is not awaited, so subscribers are notified before it has finished.
            Task.Run(async () => { await _vm.AddOrganisationAsync(organisation); });
            SelectedOrganisation?.Invoke(this,
                new SelectedOrganisation(organisation.Id, organisation.Name));
        }

        private void OrganisationSearch_OnTextChanged(AutoSuggestBox sender,
            AutoSuggestBoxTextChangedEventArgs e)
        {
            // Text changes with any other reason start no search.
            if (e.Reason != AutoSuggestionBoxTextChangeReason.UserInput) return;
            Task.Run(async () => { await _vm.SearchAsync(sender.Text); });
        }
    }
}
