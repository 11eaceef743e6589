/*
 * Validates the registration form locally, then submits it to the server API. Validation stops at
 * the first failing field and returns that field's localized message. Register reads form.Email
 * through Trim, so it relies on the form having passed validation. The email is trimmed both when
 * checked and when sent; names, phone and password go out as entered.
 */
using System.Threading;
using System.Threading.Tasks;
using TorviTix.GradskoOko.Mobile.Core.Extensions;
using TorviTix.GradskoOko.Mobile.Core.Interfaces.Infrastructure;
using TorviTix.GradskoOko.Mobile.Core.Interfaces.VM;
using TorviTix.GradskoOko.Mobile.Core.Models.UI;

namespace TorviTix.GradskoOko.Mobile.Core.Services.VM
{
    public class RegistrationPageVMService : IRegistrationPageVMService
    {
        private readonly IGradskoOkoApi _gradskoOkoApi;

        public RegistrationPageVMService(IGradskoOkoApi gradskoOkoApi)
        {
            _gradskoOkoApi = gradskoOkoApi;
        }

        /// <summary>
        /// Fields are checked in the order of the form; the first one missing gives the message.
        /// </summary>
        public BaseResponse ValidateRegistrationForm(RegistrationForm form)
        {
            if (string.IsNullOrWhiteSpace(form.Email))
                return BaseResponse.CreateFailed(Strings.StringDictionary["niste_unijeli_email"]);

            // The format is checked on the trimmed address, so surrounding spaces do not fail it;
            // Register trims the same way.
            if (!form.Email.Trim().IsValidEmail())
                return BaseResponse.CreateFailed(Strings.StringDictionary["unesite_valjanu_email_adresu"]);

            if (string.IsNullOrWhiteSpace(form.Name))
                return BaseResponse.CreateFailed(Strings.StringDictionary["niste_unijeli_ime"]);

            if (string.IsNullOrWhiteSpace(form.Surname))
                return BaseResponse.CreateFailed(Strings.StringDictionary["niste_unijeli_prezime"]);

            if (string.IsNullOrWhiteSpace(form.PhoneNum))
                return BaseResponse.CreateFailed(Strings.StringDictionary["niste_unijeli_broj_mobitela"]);

            // Unlike the other fields, a password made only of spaces is accepted; it fails only
            // when null or empty.
            if (string.IsNullOrEmpty(form.Password))
                return BaseResponse.CreateFailed(Strings.StringDictionary["niste_unijeli_lozinku"]);

            return BaseResponse.CreateSuccess();
        }

        public async Task<BaseResponse> Register(RegistrationForm form, CancellationToken ct)
        {
            var response = await _gradskoOkoApi.Register(form.Email.Trim(), form.Password, form.Name, form.Surname, form.PhoneNum, ct);

            // A null or empty server message falls back to the registration-failed text, so the
            // user is never shown a blank error.
            if (!response.IsSuccess)
                return BaseResponse.CreateFailed(string.IsNullOrEmpty(response.ErrorMessage) ? Strings.StringDictionary["registracija_nije_uspjela"] : response.ErrorMessage);

            return BaseResponse.CreateSuccess();
        }
    }
}
