/*
 * Walks the reporting flow step by step: photos, location, details and send, ending on the status
 * page and checking the case the server stored. OpenReport restarts the app, logs into a city and
 * opens the photo step; Located adds one photo and moves to the location step once the GPS address
 * has arrived; FillDetails and Sent complete the details and send, returning the server's copy of
 * the case found by its unique subject. Device behaviour such as the GPS value, denied
 * permissions, being offline and the gallery's content is set through environment variables and
 * the data folder's gallery, all of which Start resets.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using Android.Content;
using GradskoOkoServer;
using TorviTix.GradskoOko.Mobile.Core.Interfaces;
using TorviTix.GradskoOko.Mobile.Core.Interfaces.VM;
using TorviTix.GradskoOko.Mobile.Core.Models.Enum;
using TorviTix.GradskoOko.Mobile.Core.Models.UI;
using TorviTix.GradskoOko.Mobile.Core.ViewModels;
using TorviTix.GradskoOko.Mobile.Core.Views;
using Xamarin.Forms.Maps;
using Xamarin.Forms.Platform.Android;
using Xunit;
using static GradskoOko.Tests.Harness;
using static GradskoOko.Tests.StartAndAccountTests;
using Strings = TorviTix.GradskoOko.Mobile.Core.Strings;
using CaseStatus = TorviTix.GradskoOko.Mobile.Core.Models.Enum.CaseStatus;

namespace GradskoOko.Tests
{
    /// <summary>
    /// Reporting a problem: photos, location by GPS, typed address or map, details, send.
    /// </summary>
    public class ReportTests
    {
        /// <summary>
        /// Each call starts the app afresh, so anything stored or set earlier in the test is gone.
        /// </summary>
        public static ReportPhotosPageViewModel OpenReport(string city = "Zagreb", string email = "admin@gradskooko.hr")
        {
            Start();
            Tap(LogIn(Activate(city), email).ReportCommand);
            return On<ReportPhotosPage, ReportPhotosPageViewModel>();
        }

        /// <summary>
        /// Writes a small file into the data folder's gallery, which is where the pick command
        /// finds photos.
        /// </summary>
        private static void PutInGallery(string name = "slika.png")
            => File.WriteAllBytes(Path.Combine(DataFolder, "gallery", name), new byte[] { 0x89, 0x50, 0x4E, 0x47, 1, 2, 3 });

        private static ReportLocationPageViewModel Located(ReportPhotosPageViewModel photos)
        {
            Tap(photos.TakePhotoCommand);
            Tap(photos.NextStepCommand);
            var location = On<ReportLocationPage, ReportLocationPageViewModel>();
            // The location step fills the address from the GPS after it shows, so the test waits
            // for it before going on.
            Until(() => Get(() => location.Address) == "Trg bana Josipa Jelačića 1", "the GPS address");
            return location;
        }

        /// <summary>
        /// Fills the details step with group 1 and, when offered, its classification 12.
        /// </summary>
        public static ReportDetailsPageViewModel FillDetails(string subject)
        {
            var details = On<ReportDetailsPage, ReportDetailsPageViewModel>();
            // Groups load after the page shows.
            Until(() => Get(() => details.Report.Details.Groups.Count) > 0, "the groups");
            Run(() => details.SelectedGroup = details.Report.Details.Groups.First(g => g.Id == 1));
            // Classifications are offered only with the classification permit; without it the case
            // is sent with none.
            if (Resolve<IConfigurationService>().HasClassificationPermit)
            {
                Until(() => Get(() => details.IsClassificationAvailable), "the classifications");
                Run(() => details.SelectedClassification = details.Report.Details.Classifications.First(c => c.Id == 12));
            }
            Run(() =>
            {
                details.Report.Details.Subject = subject;
                details.Report.Details.Description = "Opis: " + subject;
            });
            return details;
        }

        public static CaseData Sent(string subject)
        {
            Tap(FillDetails(subject).SendReportCommand);
            var status = On<StatusPage, StatusPageViewModel>();
            Assert.Equal(Strings.StringDictionary["uspjesno_ste_evidentirali"], status.TopMessage);
            // Subjects are unique per test, so Single finds exactly the case just sent.
            return Server.Data.Cases.Single(c => c.Subject == subject);
        }

        [Fact]
        public void AReportWithTwoPhotosLocatedByGpsIsSent()
        {
            var photos = OpenReport();
            // With no photo yet the next step cannot run.
            Assert.False(Get(() => photos.NextStepCommand.CanExecute()));
            Tap(photos.TakePhotoCommand);
            PutInGallery();
            Tap(photos.PickPhotoCommand);
            // One photo from the camera and one from the gallery.
            Assert.Equal(2, Get(() => photos.Report.Photos.Count));
            Assert.True(Get(() => photos.NextStepCommand.CanExecute()));

            Tap(photos.NextStepCommand);
            var location = On<ReportLocationPage, ReportLocationPageViewModel>();
            Until(() => Get(() => location.Address) == "Trg bana Josipa Jelačića 1", "the GPS address");
            Assert.Equal("Zagreb", location.City);
            Tap(location.NextStepCommand);

            var subject = $"GPS {Guid.NewGuid():N}";
            var sent = Sent(subject);
            // Group 1 and classification 12 come from FillDetails, and the stored street is the
            // GPS address without its house number.
            Assert.Equal((1, 12, (int)CaseStatus.New, "Trg bana Josipa Jelačića"), (sent.GroupId, sent.ClassificationId.Value, sent.StatusId, sent.Address.Street));
            Assert.Equal(45.8131, sent.Latitude);
            Assert.Equal(2, sent.Images.Count);
        }

        [Fact]
        public void ATypedAddressIsGeocodedOnNext()
        {
            var location = Located(OpenReport());
            Run(() =>
            {
                location.Address = "Ilica 10";
                location.City = "Zagreb";
            });
            // Next geocodes the typed address; the details step then holds it split into street
            // and number, with its coordinates.
            Tap(location.NextStepCommand);
            var details = On<ReportDetailsPage, ReportDetailsPageViewModel>();
            Assert.Equal(("Ilica", "10", 45.8129), (details.Report.Location.Street, details.Report.Location.HouseNumber, details.Report.Location.Location.Latitude));

            Tap(details.PreviousStepCommand);
            location = On<ReportLocationPage, ReportLocationPageViewModel>();
            // An address the geocoder cannot find only toasts and keeps the location step on top.
            Run(() => location.Address = "Nepostojeća 99");
            Tap(location.NextStepCommand);
            Toast("molimo_locirajte_svoju_lokaciju_na_karti_ili_pomocu_gps_usluge");
            Assert.IsType<ReportLocationPage>(FormsAppCompatActivity.TopPage);
        }

        [Fact]
        public void TheMapDrawsTheBorderAndTheChosenPinLocatesTheReport()
        {
            var location = Located(OpenReport());
            Tap(location.OpenMapCommand);
            var map = On<ReportMapPage, ReportMapPageViewModel>();
            // The city's border is drawn as one polygon of six points, and the map centres near
            // it.
            Until(() => Get(() => map.Map.MapElements.Count) == 1, "the border");
            Assert.Equal(6, Get(() => ((Polygon)map.Map.MapElements[0]).Geopath.Count));
            Assert.Equal(45.815, Get(() => map.Map.VisibleRegion.Center.Latitude), 3);

            // Select with no point chosen only toasts; a point outside the border toasts a
            // different message.
            Tap(map.SelectCommand);
            Toast("molimo_odaberite_lokaciju");
            Run(() => map.Map.SendMapClicked(new Position(43.5081, 16.4402)));
            Tap(map.SelectCommand);
            Toast("odabrana_lokacija_nije_unutar_granica");

            // A point inside the border is turned into an address, and the map returns to the
            // location step with it.
            Run(() => map.Map.SendMapClicked(new Position(45.8126, 15.968)));
            Tap(map.SelectCommand);
            location = On<ReportLocationPage, ReportLocationPageViewModel>();
            Assert.Equal("Ilica 50", location.Address);
            Assert.Equal(45.8126, location.Report.Location.Location.Latitude);

            // Cancel on the map leaves the chosen address as it was.
            Tap(location.OpenMapCommand);
            Tap(On<ReportMapPage, ReportMapPageViewModel>().CancelCommand);
            Assert.Equal("Ilica 50", On<ReportLocationPage, ReportLocationPageViewModel>().Address);
        }

        [Fact]
        public void PhotosAreLimitedToSixAndCanBeRemoved()
        {
            var photos = OpenReport();
            // Seven takes against a limit of six: the seventh only toasts.
            for (var i = 0; i < 7; i++)
            {
                Tap(photos.TakePhotoCommand);
            }
            Toast("mozete_maksimalno_dodati_6_slika");
            Assert.Equal(6, Get(() => photos.Report.Photos.Count));

            // Removing from a copied list keeps the loop from running over the collection it
            // shrinks; with every photo gone the next step is disabled again.
            foreach (var photo in Get(() => photos.Report.Photos.ToList()))
            {
                Tap(photos.RemovePhotoCommand, photo);
            }
            Assert.False(Get(() => photos.NextStepCommand.CanExecute()));

            // Closing the report returns to the home page.
            Tap(photos.CloseReportCommand);
            On<HomePage, HomePageViewModel>();
        }

        [Fact]
        public void ACancelledPickEndsQuietlyAndARefusalShowsItsMessage()
        {
            var photos = OpenReport();
            // With an empty gallery the pick ends as cancelled, adding no photo and showing no
            // toast.
            Tap(photos.PickPhotoCommand);
            Assert.Empty(Get(() => photos.Report.Photos));
            Assert.Empty(Toasts);

            // With the camera permission denied, taking a photo toasts and adds nothing.
            Environment.SetEnvironmentVariable("GRADSKOOKO_DENY", "Camera");
            Tap(photos.TakePhotoCommand);
            Toast("you_must_give_camera_access");
            Assert.Empty(Get(() => photos.Report.Photos));
        }

        [Fact]
        public void TheLocationChecksComeInTheirOrder()
        {
            Start();
            LogIn(Activate("Zagreb"));
            var service = Resolve<IReportLocationPageVMService>();
            // Message calls the location service directly, so each check is seen on its own.
            string Message() => service.ProvideLocation(LocationOption.LocateMe, CancellationToken.None).Result.ErrorMessage;

            // The location permission is the first check.
            Environment.SetEnvironmentVariable("GRADSKOOKO_DENY", "LocationWhenInUse");
            Assert.Equal(Strings.StringDictionary["you_must_give_location_access"], Message());

            Environment.SetEnvironmentVariable("GRADSKOOKO_DENY", null);
            // With permission granted but GPS off, the service opens the system's location
            // settings; the handler catches the started intent and is removed in finally so it
            // does not reach other tests.
            Environment.SetEnvironmentVariable("GRADSKOOKO_GPS", "off");
            Intent settings = null;
            Context.ActivityStarted += OnStarted;
            void OnStarted(Intent intent) => settings = intent;
            try
            {
                Assert.NotNull(Message());
                Assert.Equal(Android.Provider.Settings.ActionLocationSourceSettings, settings?.Action);
            }
            finally
            {
                Context.ActivityStarted -= OnStarted;
            }

            // With a fix outside the city's border the last check fails with the out-of-border
            // message.
            Environment.SetEnvironmentVariable("GRADSKOOKO_GPS", "43.5081,16.4402");
            Assert.Equal(Strings.StringDictionary["odabrana_lokacija_nije_unutar_granica"], Message());
        }

        [Fact]
        public void ACityWithoutLocatingReportsAnObjectAndAutoForwards()
        {
            var photos = OpenReport("Split");
            var configuration = Resolve<IConfigurationService>();
            // Without the classification permit FillDetails skips the classification, and the case
            // is stored with none.
            configuration.HasClassificationPermit = false;
            Tap(photos.TakePhotoCommand);
            Tap(photos.NextStepCommand);

            var details = On<ReportDetailsPage, ReportDetailsPageViewModel>();
            Assert.True(details.IsObjectPickerVisible);
            Assert.True(details.IsAutoForwardingAvailable);
            Until(() => Get(() => details.Report.Details.Objects.Count) > 0, "the objects");
            var subject = $"Objekt {Guid.NewGuid():N}";
            FillDetails(subject);
            // Split's details show an object picker, and with no object chosen the send is
            // refused.
            Tap(details.SendReportCommand);
            Toast("objekt_nije_naveden");

            var riva = Get(() => details.Report.Details.Objects.First());
            Run(() =>
            {
                details.SelectedObject = riva;
                details.IsAutoForwarded = true;
            });
            Tap(details.SendReportCommand);
            On<StatusPage, StatusPageViewModel>();
            var sent = Server.Data.Cases.Single(c => c.Subject == subject);
            // The case takes the object's id and latitude and, being auto-forwarded, is stored as
            // Forwarded.
            Assert.Equal((riva.Id, riva.Latitude, (int)CaseStatus.Forwarded), (sent.ObjectId, sent.Latitude.Value, sent.StatusId));
            Assert.Null(sent.ClassificationId);
        }

        [Fact]
        public void AFailedPhotoUploadIsShownAndTheCaseIsNotForwarded()
        {
            var photos = OpenReport("Split");
            Resolve<IConfigurationService>().HasClassificationPermit = false;
            // Larger than the server takes in one request.
            File.WriteAllBytes(Path.Combine(DataFolder, "gallery", "velika.jpg"), new byte[24_000_000]);
            Tap(photos.PickPhotoCommand);
            Tap(photos.NextStepCommand);

            var details = On<ReportDetailsPage, ReportDetailsPageViewModel>();
            Until(() => Get(() => details.Report.Details.Objects.Count) > 0, "the objects");
            var subject = $"Velika {Guid.NewGuid():N}";
            FillDetails(subject);
            Run(() =>
            {
                details.SelectedObject = details.Report.Details.Objects.First();
                details.IsAutoForwarded = true;
            });
            // The case is created but its photo upload fails: the error toast shows, the details
            // page stays, and the case remains New rather than forwarded.
            Tap(details.SendReportCommand);
            Toast("uploading_images_error");
            Assert.IsType<ReportDetailsPage>(FormsAppCompatActivity.TopPage);
            Assert.Equal((int)CaseStatus.New, Server.Data.Cases.Single(c => c.Subject == subject).StatusId);
        }

        [Theory]
        [InlineData(false, 0, 1, "a", "b", "objekt_nije_naveden")]
        [InlineData(true, 0, 0, "a", "b", "grupa_nije_navedena")]
        [InlineData(true, 0, 1, "", "b", "naslov_prijave_nije_naveden")]
        [InlineData(true, 0, 1, "a", "", "opis_prijave_nije_naveden")]
        [InlineData(false, 3, 1, "a", "b", null)]
        public void DetailsNeedAnObjectUnlessLocatedAGroupASubjectAndADescription(bool locate, int objectId, int groupId, string subject, string description, string key)
        {
            // Each row leaves out one thing: the object when not located, the group, the subject
            // or the description; the last row lacks none and passes with no message.
            var details = new ReportDetails { ShouldLocate = locate, SelectedObjectId = objectId, SelectedGroupId = groupId, Subject = subject, Description = description };
            // The service is built with null dependencies, and the validation still runs without
            // them.
            var result = new TorviTix.GradskoOko.Mobile.Core.Services.VM.ReportDetailsPageVMService(null, null, null, null).ValidateReportDetails(details);
            Assert.Equal(key == null ? null : Strings.StringDictionary[key], result.ErrorMessage);
        }
    }
}
