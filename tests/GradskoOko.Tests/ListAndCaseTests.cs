/*
 * Tests the list of a user's reports, its filter and sort, and the page of one case. Most tests
 * start from ThreeReports, which registers a fresh user through the app's IGradskoOkoApi, creates
 * three cases, moves each to its own state on the server, logs that user in and returns the list
 * once all three rows have loaded. OpenFilter opens the filter page from a list and waits until
 * its status and classification lists are filled. After each return to the list its view model is
 * fetched again with On before use. Two tests call view model services directly to check caching
 * and the status permit without any page.
 */
using System;
using System.Linq;
using TorviTix.GradskoOko.Mobile.Core.Interfaces;
using TorviTix.GradskoOko.Mobile.Core.Interfaces.Infrastructure;
using TorviTix.GradskoOko.Mobile.Core.Interfaces.VM;
using TorviTix.GradskoOko.Mobile.Core.Models.UI;
using TorviTix.GradskoOko.Mobile.Core.ViewModels;
using TorviTix.GradskoOko.Mobile.Core.Views;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xunit;
using static GradskoOko.Tests.Harness;
using static GradskoOko.Tests.StartAndAccountTests;
using CaseStatus = TorviTix.GradskoOko.Mobile.Core.Models.Enum.CaseStatus;
using CommentSenderType = TorviTix.GradskoOko.Mobile.Core.Models.Enum.CommentSenderType;

namespace GradskoOko.Tests
{
    /// <summary>
    /// My reports (the list, the filter, the sorting) and one case (details, images, comments,
    /// solve and reject).
    /// </summary>
    public class ListAndCaseTests
    {
        /// <summary>
        /// A new user's three cases: Promet (21) open, Komunalni (11) forwarded, Zelene (31)
        /// resolved; returns the user's list page.
        /// </summary>
        private static (SubjectListPageViewModel list, long[] ids) ThreeReports()
        {
            Start();
            var login = Activate("Zagreb");
            var api = Resolve<IGradskoOkoApi>();
            // A unique email per call keeps this user's list to exactly these three cases, even
            // though every test shares the one server.
            var email = $"lista{Guid.NewGuid():N}@example.com";
            api.Register(email, "pw", "Iva", "Ivić", "091", default).Wait();
            var userId = api.Login(email, "pw", default).Result.Data.Id;
            // NewCase takes the classification before the group, so New(2, 21) makes a case in
            // group 2 with classification 21.
            long New(int group, int classification) =>
                api.NewCase(userId, classification, group, 1, 1, $"Prijava {group}", "Opis", 45.81, 15.98, "Ilica", "10", "Zagreb", "10000", default, default).Result.Data;
            var ids = new[] { New(2, 21), New(1, 11), New(3, 31) };
            // The second case is assigned, the first gets two images, and the third is closed on
            // the server, giving the forwarded, open-with-images and resolved states.
            api.AssignCase(ids[1], default).Wait();
            api.InsertImage(userId, ids[0], new() { new byte[] { 1, 2 }, new byte[] { 3 } }, false, null, default).Wait();
            Server.CloseCase(1, ids[2], 1, true, null, null);
            // Pushing the first case's Modified five minutes ahead makes it the latest change,
            // while the default order still shows the newest id first.
            Server.Data.Cases.Single(c => c.Id == ids[0]).Modified = DateTime.UtcNow.AddMinutes(5);

            Tap(LogIn(login, email, "pw").ListReportsCommand);
            var list = On<SubjectListPage, SubjectListPageViewModel>();
            // Cases can still be null before the first load, hence the null-conditional count.
            Until(() => Get(() => list.Cases?.Count) == 3, "the three reports");
            return (list, ids);
        }

        private static FilterPageViewModel OpenFilter(SubjectListPageViewModel list)
        {
            Tap(list.FilterCommand);
            var filter = On<FilterPage, FilterPageViewModel>();
            // Both lists load after the page shows; waiting for them keeps a test from selecting
            // out of an empty list.
            Until(() => Get(() => filter.Statuses?.Count > 0 && filter.Classifications?.Count > 0), "the filter's lists");
            return filter;
        }

        [Fact]
        public void TheListShowsTheUsersCasesAndOpensOne()
        {
            var (list, ids) = ThreeReports();
            var first = Get(() => list.Cases.Single(c => c.Id == ids[0]));
            Assert.Equal(("Prijava 2", "Oštećenje kolnika", "Novi"), (first.Subject, first.Classification, first.StatusTranslation));
            Assert.StartsWith("Ilica 10, Zagreb", first.AddressString);
            // The status colour is looked up in the app's resources, under StatusNew for a new
            // case.
            Assert.Equal(Application.Current.Resources["StatusNew"], first.StatusColor);
            // No filter is applied yet, so the filter icon stays hidden.
            Assert.False(list.IsFilterIconVisible);

            // A refresh while offline only toasts; the row object taken above is still the one
            // tapped below.
            Environment.SetEnvironmentVariable("GRADSKOOKO_OFFLINE", "1");
            Tap(list.RefreshCommand);
            Toast("no_internet");
            Environment.SetEnvironmentVariable("GRADSKOOKO_OFFLINE", null);

            Tap(list.ItemSelectedCommand, first);
            var subject = On<SubjectPage, SubjectPageViewModel>();
            // The case page receives the very row object from the list, not a copy.
            Assert.Same(first, subject.Case);
            Tap(subject.BackCommand);
            Tap(On<SubjectListPage, SubjectListPageViewModel>().BackCommand);
            On<HomePage, HomePageViewModel>();
        }

        [Fact]
        public void EachFilterNarrowsTheListAndClearAndCloseBehave()
        {
            var (list, ids) = ThreeReports();
            var filter = OpenFilter(list);
            // Index 0 of groups and of statuses is an entry with id 0; later steps pick it to drop
            // that part of the filter.
            Assert.Equal(0, Get(() => filter.Groups[0].Id));
            Assert.Equal(0, Get(() => filter.Statuses[0].Id));

            // Choosing group 1 loads that group's classifications, so 11 can be chosen only after
            // waiting for it.
            Run(() => filter.FilterForm.Group = filter.Groups.Single(g => g.Id == 1));
            Until(() => Get(() => filter.Classifications.Any(c => c.Id == 11)), "the group's classifications");
            Run(() => filter.FilterForm.Classification = filter.Classifications.Single(c => c.Id == 11));
            Tap(filter.FilterCommand);
            list = On<SubjectListPage, SubjectListPageViewModel>();
            // Group 1 with classification 11 leaves only the forwarded case, ids[1], and the icon
            // shows that a filter is set.
            Until(() => Get(() => list.Cases?.Select(c => (long)c.Id).SequenceEqual(new[] { ids[1] }) == true), "the group's case");
            Assert.True(list.IsFilterIconVisible);

            filter = OpenFilter(list);
            // Reopening the filter shows the form as it was last applied.
            Assert.Equal(11, Get(() => filter.FilterForm.Classification.Id));
            Run(() =>
            {
                filter.FilterForm.Group = filter.Groups[0];
                filter.FilterForm.Resolved = false;
            });
            // These edits are dismissed with Close, so the list keeps the filter last applied,
            // still group 1.
            Tap(filter.CloseCommand);
            list = On<SubjectListPage, SubjectListPageViewModel>();
            Assert.Equal(1, list.Filter.Group.Id);

            filter = OpenFilter(list);
            // Clear drops every criterion: all three rows return and the icon hides again.
            Tap(filter.ClearCommand);
            list = On<SubjectListPage, SubjectListPageViewModel>();
            Until(() => Get(() => list.Cases?.Count) == 3, "every case again");
            Assert.False(list.IsFilterIconVisible);

            filter = OpenFilter(list);
            Run(() =>
            {
                filter.FilterForm.Resolved = false;
                filter.FilterForm.Status = filter.Statuses.Single(s => s.Id == (int)CaseStatus.Forwarded);
            });
            Tap(filter.FilterCommand);
            list = On<SubjectListPage, SubjectListPageViewModel>();
            // The Forwarded status, with Resolved false, matches only ids[1].
            Until(() => Get(() => list.Cases?.Select(c => (long)c.Id).SequenceEqual(new[] { ids[1] }) == true), "the forwarded case");

            filter = OpenFilter(list);
            Run(() =>
            {
                filter.FilterForm.Status = filter.Statuses[0];
                // Status back to its id-0 entry and a start date of tomorrow: every case was
                // created today, so no row is left.
                filter.FilterForm.StartDate = DateTime.Today.AddDays(1);
            });
            Tap(filter.FilterCommand);
            list = On<SubjectListPage, SubjectListPageViewModel>();
            Until(() => Get(() => list.Cases?.Count) == 0, "no case after tomorrow");
        }

        [Fact]
        public void TheSortOrdersByTheLastChange()
        {
            var (list, ids) = ThreeReports();
            // Before any sorting, rows come in reverse order of creation.
            Assert.Equal(ids.Reverse(), Get(() => list.Cases.Select(c => (long)c.Id)));
            // Choosing the by-change entry reorders by last change, and ids[0] comes first because
            // ThreeReports moved its Modified ahead.
            Run(() => list.SelectedItem = list.Strings["sorting_by_change"]);
            Tap(list.OnItemSelectedCommand, list.SelectedItem);
            Assert.Equal(ids[0], Get(() => list.Cases[0].Id));
            // A refresh keeps the chosen order.
            Tap(list.RefreshCommand);
            Assert.Equal(ids[0], Get(() => list.Cases[0].Id));
        }

        [Fact]
        public void TheFilterListsAreKeptUntilLogout()
        {
            Start();
            LogIn(Activate("Zagreb"));
            var service = Resolve<IFilterPageVMService>();
            var groups = service.GetGroups(default).Result.Data;
            Assert.Equal(0, groups[0].Id);
            // A group added on the server after the first fetch shows whether later calls ask the
            // server again; finally removes it so other tests see the usual groups.
            Server.Data.Groups.Add(new GradskoOkoServer.GroupData { Id = 99, Name = "Nova grupa" });
            try
            {
                // Repeated calls hand back the same list object, for groups and classifications
                // alike.
                Assert.Same(groups, service.GetGroups(default).Result.Data);
                Assert.Same(service.GetClassifications(1, default).Result.Data, service.GetClassifications(1, default).Result.Data);
                // With false the cached groups are kept; with true they are dropped, so the next
                // call fetches and finds group 99.
                service.ClearCacheIfNeeded(false);
                Assert.Same(groups, service.GetGroups(default).Result.Data);
                service.ClearCacheIfNeeded(true);
                Assert.Contains(service.GetGroups(default).Result.Data, g => g.Id == 99);
            }
            finally
            {
                Server.Data.Groups.RemoveAll(g => g.Id == 99);
            }
        }

        [Fact]
        public void ACaseShowsItsDetailsImagesAndCommentsAndTakesAComment()
        {
            var (list, ids) = ThreeReports();
            // A comment added directly on the server shows on the case as Received, while one sent
            // from the page below shows as Sent.
            Server.AddComment(1, ids[0], 1, DateTime.Now.ToString("o"), "Zaprimljeno");
            Tap(list.ItemSelectedCommand, Get(() => list.Cases.Single(c => c.Id == ids[0])));
            var subject = On<SubjectPage, SubjectPageViewModel>();
            // Images and comments load after the page shows; the two images are those ThreeReports
            // uploaded.
            Until(() => Get(() => subject.Images?.Count) == 2 && Get(() => subject.Comments?.Count) == 1, "the images and comments");
            Assert.Equal(CommentSenderType.Received, subject.Comments[0].SenderType);
            // ThreeReports' new user has no status permit, so this case cannot be solved or
            // rejected.
            Assert.False(subject.CanUpdateCaseStatus);

            Run(() => subject.CommentText = "Hvala");
            Tap(subject.SendCommentCommand);
            Until(() => Get(() => subject.Comments.Count) == 2, "the new comment");
            Assert.Equal(("Hvala", CommentSenderType.Sent), (subject.Comments[1].Content, subject.Comments[1].SenderType));
            // After sending, the comment box is emptied.
            Assert.Equal("", subject.CommentText);

            Tap(subject.OpenImageCommand, subject.Images[1]);
            var image = On<ImageViewPage, ImageViewPageViewModel>();
            // The image page shows the same image object that was tapped.
            Assert.Same(subject.Images[1], image.Image);
            Tap(image.BackCommand);
            On<SubjectPage, SubjectPageViewModel>();
        }

        [Fact]
        public void TheAdministratorRejectsOneCaseAndSolvesAnotherWithAPhotoAndAComment()
        {
            Start();
            var login = Activate("Zagreb");
            var api = Resolve<IGradskoOkoApi>();
            // The cases are made for user 1, whose list LogIn(login) opens here, and a Guid in
            // each subject keeps them apart from other tests' cases on the shared server.
            long New(string subject) => api.NewCase(1, 12, 1, 1, 1, subject, "Opis", 45.81, 15.98, "Ilica", "10", "Zagreb", "10000", default, default).Result.Data;
            var rejected = New($"Za odbiti {Guid.NewGuid():N}");
            var solved = New($"Za riješiti {Guid.NewGuid():N}");
            Tap(LogIn(login).ListReportsCommand);
            var list = On<SubjectListPage, SubjectListPageViewModel>();
            Until(() => Get(() => list.Cases?.Any(c => c.Id == solved)) == true, "the new cases");

            Tap(list.ItemSelectedCommand, Get(() => list.Cases.Single(c => c.Id == rejected)));
            var subject = On<SubjectPage, SubjectPageViewModel>();
            // This login holds the status permit, so the open case can be rejected or solved.
            Assert.True(subject.CanUpdateCaseStatus);
            // CloseCaseCommand rejects the case and returns to the list, where the row's status
            // becomes Refused.
            Tap(subject.CloseCaseCommand);
            list = On<SubjectListPage, SubjectListPageViewModel>();
            Until(() => Get(() => list.Cases.Single(c => c.Id == rejected).Status) == CaseStatus.Refused, "the refused status");

            Tap(list.ItemSelectedCommand, Get(() => list.Cases.Single(c => c.Id == solved)));
            Tap(On<SubjectPage, SubjectPageViewModel>().SolveCaseCommand);
            var solve = On<SolvePage, SolvePageViewModel>();
            Assert.Equal(solved, solve.Case.Id);
            // Two photos are taken and the first removed, so exactly one image reaches the server.
            Tap(solve.TakePhotoCommand);
            Tap(solve.TakePhotoCommand);
            Tap(solve.RemovePhotoCommand, Get(() => solve.Report.Photos[0]));
            Run(() => solve.CaseDescription = "Popravljeno");

            // While offline the solve only toasts no_internet and stays on the page.
            Environment.SetEnvironmentVariable("GRADSKOOKO_OFFLINE", "1");
            Tap(solve.SolveReportCommand);
            Toast("no_internet");
            Environment.SetEnvironmentVariable("GRADSKOOKO_OFFLINE", null);

            // Online the solve succeeds, toasts and returns to the list, where the row becomes
            // Resolved.
            Tap(solve.SolveReportCommand);
            Toast("solved_succesfuly");
            list = On<SubjectListPage, SubjectListPageViewModel>();
            Until(() => Get(() => list.Cases?.SingleOrDefault(c => c.Id == solved)?.Status) == CaseStatus.Resolved, "the resolved status");
            // Only two pages remain on the stack, so both the solve page and the case page were
            // taken off on the way back.
            Assert.Equal(2, Get(() => ((NavigationPage)Application.Current.MainPage).Navigation.NavigationStack.Count));
            var stored = Server.Data.Cases.Single(c => c.Id == solved);
            Assert.Single(stored.Images);
            // The text typed on the solve page is stored as the case's last comment.
            Assert.Equal("Popravljeno", stored.Comments.Last().Comment);
        }

        [Fact]
        public void AFailedSolveShowsItsMessageAndStays()
        {
            var (list, ids) = ThreeReports();
            // The permit is set by hand so ThreeReports' user can reach the solve page; the server
            // then refuses the solve, and any toast is taken as its message.
            Resolve<IConfigurationService>().HasCaseStatusPermit = true;
            Tap(list.ItemSelectedCommand, Get(() => list.Cases.Single(c => c.Id == ids[0])));
            Tap(On<SubjectPage, SubjectPageViewModel>().SolveCaseCommand);
            var solve = On<SolvePage, SolvePageViewModel>();

            Tap(solve.SolveReportCommand);
            Until(() => Toasts.Length > 0, "the server's refusal");
            Assert.IsType<SolvePage>(FormsAppCompatActivity.TopPage);
            // After the failure the page is no longer busy and still takes photos.
            Assert.False(solve.IsBusy);
            Tap(solve.TakePhotoCommand);
            Assert.Single(Get(() => solve.Report.Photos));
        }

        [Fact]
        public void OnlyTheStatusPermitWhileOpenMaySolveOrReject()
        {
            Start();
            var configuration = Resolve<IConfigurationService>();
            var service = Resolve<ISubjectPageVMService>();
            // Forwarded counts as open: it can be updated once the permit is set, while Resolved
            // and Refused cannot even with the permit.
            var open = new CaseDetailsResponse { Status = CaseStatus.Forwarded };
            Assert.False(service.CanUpdateCaseStatus(open));
            configuration.HasCaseStatusPermit = true;
            Assert.True(service.CanUpdateCaseStatus(open));
            Assert.False(service.CanUpdateCaseStatus(new CaseDetailsResponse { Status = CaseStatus.Resolved }));
            Assert.False(service.CanUpdateCaseStatus(new CaseDetailsResponse { Status = CaseStatus.Refused }));
        }
    }
}
