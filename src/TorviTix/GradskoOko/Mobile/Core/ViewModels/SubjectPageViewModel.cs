/*
 * Runs the case detail page. Initialize takes the case from the navigation parameters; setting
 * Case recomputes CanUpdateCaseStatus through the service. Initialize then starts the image and
 * comment loads together without awaiting them. Sending a comment saves it, clears the input and
 * reloads the whole comment list, and every comment reload publishes CommentsReloaded through the
 * event aggregator. Solving moves to SolvePage with the case, while rejecting closes the case here
 * and goes back. All server calls share the token of the single CancellationTokenSource this view
 * model owns.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Prism.Events;
using Prism.Navigation;
using TorviTix.GradskoOko.Mobile.Core.Events;
using TorviTix.GradskoOko.Mobile.Core.Extensions;
using TorviTix.GradskoOko.Mobile.Core.Interfaces;
using TorviTix.GradskoOko.Mobile.Core.Interfaces.VM;
using TorviTix.GradskoOko.Mobile.Core.Models.UI;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Forms;

namespace TorviTix.GradskoOko.Mobile.Core.ViewModels
{
    /// <summary>
    /// One case: its details, images and comments, and the solve and reject actions for users
    /// allowed to change its status.
    /// </summary>
    public class SubjectPageViewModel : ViewModelBase
    {
        private readonly ISubjectPageVMService _vmService;
        private readonly IEventAggregator _eventAggregator;
        private readonly CancellationTokenSource _ct = new CancellationTokenSource();

        private CaseDetailsResponse _case;
        private bool _canUpdateCaseStatus;
        private IList<ImageSource> _images;
        private ObservableCollection<Comment> _comments;
        private string _commentText;

        public CaseDetailsResponse Case
        {
            get => _case;
            // CanUpdateCaseStatus is recomputed only when Case actually changes. The service
            // answers false for null, so clearing Case also hides the status actions.
            set => SetProperty(ref _case, value, () => CanUpdateCaseStatus = _vmService.CanUpdateCaseStatus(value));
        }

        public bool CanUpdateCaseStatus
        {
            get => _canUpdateCaseStatus;
            set => SetProperty(ref _canUpdateCaseStatus, value);
        }

        public IList<ImageSource> Images
        {
            get => _images;
            set => SetProperty(ref _images, value);
        }

        public ObservableCollection<Comment> Comments
        {
            get => _comments;
            set => SetProperty(ref _comments, value);
        }

        public string CommentText
        {
            get => _commentText;
            set => SetProperty(ref _commentText, value);
        }

        public ICommand BackCommand { get; }
        public ICommand SolveCaseCommand { get; }
        public ICommand CloseCaseCommand { get; }
        public ICommand OpenImageCommand { get; }
        public ICommand SendCommentCommand { get; }

        public SubjectPageViewModel(INavigationService navigationService, IDeviceSizesService deviceSizesService, IConfigurationService configurationService, ISubjectPageVMService vmService, IEventAggregator eventAggregator)
            : base(navigationService, deviceSizesService, configurationService)
        {
            _vmService = vmService;
            _eventAggregator = eventAggregator;
            Title = "Subject page";

            BackCommand = CommandFactory.Create(async () => await NavigationService.GoBackAsync());
            // SolvePage gets the case under the same "CaseDetailsResponse" key this page received
            // it with.
            SolveCaseCommand = CommandFactory.Create(async () => await NavigationService.NavigateAsync("SolvePage", new NavigationParameters { { nameof(CaseDetailsResponse), Case } }));
            CloseCaseCommand = CommandFactory.Create(RejectCase);
            // A tapped image is passed on as an ImageSource under the key "Image"; the navigation
            // is not awaited.
            OpenImageCommand = CommandFactory.Create<ImageSource>(image => NavigationService.NavigateAsync("ImageViewPage", new NavigationParameters { { "Image", image } }).FireAndForgetSafeAsync(this));
            SendCommentCommand = CommandFactory.Create(SendComment);
        }

        public override void Initialize(INavigationParameters parameters)
        {
            base.Initialize(parameters);

            // Without a case the page shows the generic error and starts no loads, because
            // LoadImages and LoadComments read Case.Id.
            if (!parameters.TryGetValue(nameof(CaseDetailsResponse), out CaseDetailsResponse subject))
            {
                DisplayToastSafe(GenericErrorMessage);
                return;
            }

            Case = subject;
            // Both loads start together and skip the busy and online guards, so IsBusy is not
            // raised for them.
            LoadImages().FireAndForgetSafeAsync(this);
            LoadComments().FireAndForgetSafeAsync(this);
        }

        /// <summary>
        /// LoadComments calls this after each new list is set, so subscribers learn that Comments
        /// was replaced.
        /// </summary>
        public void PublishCommentsReloadedEvent()
        {
            _eventAggregator.GetEvent<CommentsReloaded>().Publish();
        }

        private async Task LoadImages()
        {
            var response = await _vmService.ImageList(Case.Id, _ct.Token);
            if (!response.IsSuccess)
            {
                DisplayToastSafe(response.ErrorMessage);
                return;
            }

            // Each byte array gets a factory that opens a fresh MemoryStream, so the image can be
            // read again whenever the source requests its stream.
            Images = response.Data.Select(bytes => ImageSource.FromStream(() => new MemoryStream(bytes))).ToList();
        }

        private async Task LoadComments()
        {
            var response = await _vmService.CommentList(Case.Id, _ct.Token);
            if (!response.IsSuccess)
            {
                DisplayToastSafe(response.ErrorMessage);
                return;
            }

            // A new collection replaces the old one instead of being edited, so bindings see a
            // single Comments change.
            Comments = new ObservableCollection<Comment>(response.Data);
            PublishCommentsReloadedEvent();
        }

        private async Task SendComment()
        {
            // Blank text returns before the online and busy checks, so no toast or request
            // follows.
            if (string.IsNullOrWhiteSpace(CommentText))
            {
                return;
            }

            await ExecuteIfNotBusyAndOnline(async () =>
            {
                var response = await _vmService.SaveComment(Case.Id, CommentText, _ct.Token);
                if (!response.IsSuccess)
                {
                    DisplayToastSafe(response.ErrorMessage);
                    return;
                }

                // The input is cleared only after a successful save; on failure the typed text
                // stays for another try.
                CommentText = string.Empty;
                // The reload is awaited inside the busy guard, so IsBusy stays true until the new
                // comment list is in place.
                await LoadComments();
            }, nameof(SendComment));
        }

        /// <summary>
        /// Rejecting closes the case as refused and returns to the list, which reloads it.
        /// </summary>
        private async Task RejectCase()
        {
            await ExecuteIfNotBusyAndOnline(async () =>
            {
                // Passing false closes the case unresolved. On failure the page stays open and
                // shows the server's text or the generic one.
                var response = await _vmService.CloseCase(Case.Id, false, _ct.Token);
                if (!response.IsSuccess)
                {
                    DisplayToastSafe(response.ErrorMessage);
                    return;
                }

                await NavigationService.GoBackAsync();
            }, nameof(RejectCase));
        }
    }
}
