/*
 * Drives the app's pages through their view models, as MainActivity starts it, covering
 * activation, login, logout, deactivation, registration, password reset and the back button. The
 * shared harness waits for a page and returns its view model, applies property changes inside Run,
 * executes commands with Tap and expects toasts or alerts. Activate and LogIn chain the steps from
 * ActivationPage through LoginPage to HomePage, and other tests reuse them. Start(keepData: true)
 * checks which page the app opens on when it starts again with stored state.
 */
using System.Linq;
using TorviTix.GradskoOko.Mobile.Core.Interfaces;
using TorviTix.GradskoOko.Mobile.Core.Interfaces.Infrastructure;
using TorviTix.GradskoOko.Mobile.Core.Models.UI;
using TorviTix.GradskoOko.Mobile.Core.ViewModels;
using TorviTix.GradskoOko.Mobile.Core.Views;
using Xamarin.Forms.Platform.Android;
using Xunit;
using static GradskoOko.Tests.Harness;

namespace GradskoOko.Tests
{
    /// <summary>
    /// Start-up, activation, login, deactivation, logout, registration, a forgotten password and
    /// the back button, through the app as MainActivity starts it.
    /// </summary>
    public class StartAndAccountTests
    {
        /// <summary>
        /// Activates the named city of the picker (its own code, or the Id 0 entry with a typed
        /// code) and returns the login page's view model.
        /// </summary>
        public static LoginPageViewModel Activate(string city, string code = null)
        {
            // The wait is needed because First throws when Tenants is still null or empty before
            // the cities arrive.
            var activation = On<ActivationPage, ActivationPageViewModel>();
            Until(() => Get(() => activation.Tenants?.Count > 0), "the cities");
            // A null code suits a city picked by its own entry. The Id 0 entry instead needs the
            // typed code to name the city.
            Run(() =>
            {
                activation.SelectedTenant = activation.Tenants.First(t => t.Name == city);
                activation.ActivationCode = code;
            });
            Tap(activation.OnActivateCommand);
            return On<LoginPage, LoginPageViewModel>();
        }

        /// <summary>
        /// The defaults are the seeded admin's email and password.
        /// </summary>
        public static HomePageViewModel LogIn(LoginPageViewModel login, string email = "admin@gradskooko.hr", string password = "Lozinka123")
        {
            Run(() =>
            {
                login.Email = email;
                login.Password = password;
            });
            Tap(login.OnLoginCommand);
            return On<HomePage, HomePageViewModel>();
        }

        [Fact]
        public void ActivateLogInLogOutRestartAndDeactivate()
        {
            Start();
            var login = Activate("Zagreb");
            Assert.Equal("Zagreb", login.TenantName);

            var home = LogIn(login);
            // A successful login stores credentials and sets the case-status permit in the
            // configuration.
            Assert.True(Resolve<ICredentialsService>().HasCredentials());
            Assert.True(Resolve<IConfigurationService>().HasCaseStatusPermit);

            // Logging out clears the stored credentials and resets UserId to 0.
            Tap(home.LogoutCommand);
            login = On<LoginPage, LoginPageViewModel>();
            Assert.False(Resolve<ICredentialsService>().HasCredentials());
            Assert.Equal(0, Resolve<IConfigurationService>().UserId);

            LogIn(login);
            // Starting again with kept data right after a login opens HomePage directly, not the
            // login page.
            Start(keepData: true);
            home = On<HomePage, HomePageViewModel>();

            Tap(home.LogoutCommand);
            login = On<LoginPage, LoginPageViewModel>();
            // Deactivation leads back to ActivationPage, and a restart with kept data still opens
            // there.
            Tap(login.DeactivateCommand);
            On<ActivationPage, ActivationPageViewModel>();
            Start(keepData: true);
            On<ActivationPage, ActivationPageViewModel>();
        }

        [Fact]
        public void TheIdZeroEntryActivatesTheCityOfTheTypedCode()
        {
            Start();
            // The picker entry has Id 0, but the code resolves to Rijeka, whose TenantId is 3.
            var login = Activate("Ostali gradovi (unesite kod)", "RI2024");
            Assert.Equal("Rijeka", login.TenantName);
            Assert.Equal(3, Resolve<IConfigurationService>().TenantId);
        }

        [Fact]
        public void TheCitiesLoadAgainOnReconnect()
        {
            Start();
            var activation = On<ActivationPage, ActivationPageViewModel>();
            Until(() => Get(() => activation.Tenants?.Count > 0), "the cities");
            // With GRADSKOOKO_OFFLINE set to "1", the connectivity service reports no connection,
            // and the view model must see the offline event. Clearing Tenants afterwards means the
            // final wait passes only if the cities are fetched again.
            System.Environment.SetEnvironmentVariable("GRADSKOOKO_OFFLINE", "1");
            Until(() => !Resolve<IConnectivityService>().IsConnected(), "airplane mode");
            Until(() => Get(() => !activation.IsOnline), "the offline event");
            Run(() => activation.Tenants = null);

            System.Environment.SetEnvironmentVariable("GRADSKOOKO_OFFLINE", null);
            // Once the variable is removed, the reconnect must reload all three cities.
            Until(() => Get(() => activation.Tenants?.Count) == 3, "the cities after the reconnect");
        }

        [Fact]
        public void ActivationMistakesShowTheirMessageAndStay()
        {
            Start();
            var activation = On<ActivationPage, ActivationPageViewModel>();
            Until(() => Get(() => activation.Tenants?.Count > 0), "the cities");

            // Tapping with no city selected gives the first toast. The Id 0 entry shows the code
            // field, an empty code gives the second toast, and a wrong code gives the third.
            Tap(activation.OnActivateCommand);
            Toast("molim_odaberite_grad");

            Run(() => activation.SelectedTenant = activation.Tenants.First(t => t.Id == 0));
            Assert.True(activation.IsEntryVisible);
            Tap(activation.OnActivateCommand);
            Toast("please_enter_activation_code");

            Run(() => activation.ActivationCode = "KRIVO");
            Tap(activation.OnActivateCommand);
            Toast("problem_se_pojavio");
            // A failed activation keeps ActivationPage on top and leaves the app unactivated.
            Assert.IsType<ActivationPage>(FormsAppCompatActivity.TopPage);
            Assert.False(Resolve<IPreferencesService>().IsActivated);
        }

        [Fact]
        public void LoginMistakesShowTheirMessage()
        {
            Start();
            var login = Activate("Split");

            // Each tap leaves out or spoils one input. The order of checks is a missing email,
            // then an empty password, then the server's wrong-password text.
            Run(() => login.Password = "Lozinka123");
            Tap(login.OnLoginCommand);
            Toast("niste_unijeli_email");

            Run(() =>
            {
                login.Email = "admin@gradskooko.hr";
                login.Password = "";
            });
            Tap(login.OnLoginCommand);
            Toast("niste_unijeli_lozinku");

            Run(() => login.Password = "pogresna");
            Tap(login.OnLoginCommand);
            Toast("Neispravna e-mail adresa ili lozinka.");
            Assert.IsType<LoginPage>(FormsAppCompatActivity.TopPage);

            // With the variable set, the app reports no_internet before logging in, and nothing is
            // stored.
            System.Environment.SetEnvironmentVariable("GRADSKOOKO_OFFLINE", "1");
            Run(() => login.Password = "Lozinka123");
            Tap(login.OnLoginCommand);
            Toast("no_internet");
            Assert.False(Resolve<ICredentialsService>().HasCredentials());
        }

        [Fact]
        public void RegisterANewAccountThenLogIn()
        {
            Start();
            var login = Activate("Zagreb");
            Tap(login.OnRegisterCommand);
            var registration = On<RegistrationPage, RegistrationPageViewModel>();

            var email = $"novi{System.Guid.NewGuid():N}@example.com";
            Run(() =>
            {
                registration.RegistrationForm.Email = email;
                registration.RegistrationForm.Name = "Iva";
                registration.RegistrationForm.Surname = "Ivić";
                registration.RegistrationForm.PhoneNum = "0911234567";
                registration.RegistrationForm.Password = "tajna123";
            });
            // A successful registration opens StatusPage with the success message. Its finish
            // command returns to the login page, where the new account can log in.
            Tap(registration.RegisterCommand);
            var status = On<StatusPage, StatusPageViewModel>();
            Assert.Equal(TorviTix.GradskoOko.Mobile.Core.Strings.StringDictionary["uspjesno_ste_se_registrirali"], status.TopMessage);

            Tap(status.FinishReportCommand);
            LogIn(On<LoginPage, LoginPageViewModel>(), email, "tajna123");
        }

        [Fact]
        public void ATakenEmailShowsTheServersMessage()
        {
            Start();
            Tap(Activate("Zagreb").OnRegisterCommand);
            var registration = On<RegistrationPage, RegistrationPageViewModel>();
            Run(() =>
            {
                // The seeded admin's address is already taken, so the server's message is shown as
                // a toast. The page stays on top, and BackCommand returns to login.
                registration.RegistrationForm.Email = "admin@gradskooko.hr";
                registration.RegistrationForm.Name = "Marko";
                registration.RegistrationForm.Surname = "Horvat";
                registration.RegistrationForm.PhoneNum = "091";
                registration.RegistrationForm.Password = "x";
            });
            Tap(registration.RegisterCommand);
            Until(() => Toasts.Length > 0, "a toast");
            Assert.Contains("admin@gradskooko.hr", Server.Data.Users.Select(u => u.Email));
            Assert.IsType<RegistrationPage>(FormsAppCompatActivity.TopPage);

            Tap(registration.BackCommand);
            On<LoginPage, LoginPageViewModel>();
        }

        [Theory]
        [InlineData("", "Iva", "Ivić", "091", "x", "niste_unijeli_email")]
        [InlineData("iva@", "Iva", "Ivić", "091", "x", "unesite_valjanu_email_adresu")]
        [InlineData("iva@example.com", " ", "Ivić", "091", "x", "niste_unijeli_ime")]
        [InlineData("iva@example.com", "Iva", "", "091", "x", "niste_unijeli_prezime")]
        [InlineData("iva@example.com", "Iva", "Ivić", "", "x", "niste_unijeli_broj_mobitela")]
        [InlineData("iva@example.com", "Iva", "Ivić", "091", "", "niste_unijeli_lozinku")]
        public void RegistrationRefusesAnEmptyFieldOrAMalformedEmail(string email, string name, string surname, string mobile, string password, string key)
        {
            // The service is built with a null argument because only ValidateRegistrationForm
            // runs, without any server call.
            var service = new TorviTix.GradskoOko.Mobile.Core.Services.VM.RegistrationPageVMService(null);
            // Each row spoils one field, so the expected key shows which check fires. A name of a
            // single space counts as missing, and "iva@" counts as malformed rather than empty.
            var result = service.ValidateRegistrationForm(new RegistrationForm { Email = email, Name = name, Surname = surname, PhoneNum = mobile, Password = password });
            Assert.Equal(TorviTix.GradskoOko.Mobile.Core.Strings.StringDictionary[key], result.ErrorMessage);
        }

        [Fact]
        public void AForgottenPasswordIsSentForAKnownEmailOnly()
        {
            Start();
            var login = Activate("Zagreb");
            Tap(login.OnForgotPasswordCommand);
            var forgot = On<ForgotPasswordPage, ForgotPasswordPageViewModel>();

            // The same screen first checks an empty email, then a malformed one, and then asks the
            // server. For an unknown address the server's text is shown and the page stays.
            Tap(forgot.OnChangePasswordCommand);
            Toast("niste_unijeli_email");
            Run(() => forgot.Email = "nije-email");
            Tap(forgot.OnChangePasswordCommand);
            Toast("unesite_valjanu_email_adresu");
            Run(() => forgot.Email = "nepoznat@example.com");
            Tap(forgot.OnChangePasswordCommand);
            Toast("Korisnik s tom e-mail adresom ne postoji.");
            Assert.IsType<ForgotPasswordPage>(FormsAppCompatActivity.TopPage);

            var email = $"zaboravljeno{System.Guid.NewGuid():N}@example.com";
            // Registering through the API instead of the UI gives the form an address the server
            // knows. The reset then shows the sent-to message and returns to login.
            Resolve<IGradskoOkoApi>().Register(email, "pw", "Iva", "Ivić", "091", default).Wait();
            Run(() => forgot.Email = email);
            Tap(forgot.OnChangePasswordCommand);
            Toast($"Nova lozinka je poslana na {email}.");
            On<LoginPage, LoginPageViewModel>();
        }

        [Fact]
        public void TheBackButtonClosesAsksOrGoesBack()
        {
            Start();
            // On ActivationPage, the back button finishes the activity at once.
            Run(() => FormsAppCompatActivity.TopPage.SendBackButtonPressed());
            Until(() => Activity.IsFinishing, "the app to close on ActivationPage");

            Start();
            var login = Activate("Zagreb");
            Tap(login.OnRegisterCommand);
            On<RegistrationPage, RegistrationPageViewModel>();
            // On RegistrationPage, the back button returns to the login page.
            Run(() => FormsAppCompatActivity.TopPage.SendBackButtonPressed());
            On<LoginPage, LoginPageViewModel>();

            LogIn(login);
            // On HomePage, back asks the exit question first and leaves the activity running. Only
            // after AlertAnswer is set to true does a second back press close the app.
            Run(() => FormsAppCompatActivity.TopPage.SendBackButtonPressed());
            Until(() => Alerts.Contains(TorviTix.GradskoOko.Mobile.Core.Strings.StringDictionary["jeste_li_sigurni_da_zelite_izici_iz_aplikacije"]), "the exit question");
            Assert.False(Activity.IsFinishing);
            AlertAnswer = true;
            Run(() => FormsAppCompatActivity.TopPage.SendBackButtonPressed());
            Until(() => Activity.IsFinishing, "the app to close after yes");
        }
    }
}
