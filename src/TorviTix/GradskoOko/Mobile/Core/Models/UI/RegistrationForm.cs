/*
 * Bindable registration input. Each setter goes through SetProperty, so bound views are told about
 * changes; nothing here checks the values.
 */
using Prism.Mvvm;

namespace TorviTix.GradskoOko.Mobile.Core.Models.UI {
    public class RegistrationForm : BindableBase {
        private string _email;
        private string _name;
        private string _surname;
        private string _phoneNum;
        private string _password;

        public string Email { get => _email; set => SetProperty(ref _email, value); }
        public string Name { get => _name; set => SetProperty(ref _name, value); }
        public string Surname { get => _surname; set => SetProperty(ref _surname, value); }
        public string PhoneNum { get => _phoneNum; set => SetProperty(ref _phoneNum, value); }
        public string Password { get => _password; set => SetProperty(ref _password, value); }
    }
}
