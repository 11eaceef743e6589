/*
 * Plain data shapes shared by API requests and responses, with no behavior beyond one
 * deconstructor. User extends UserRegistration, so a full user record carries the registration
 * fields along with its id and permission data. The Pair types hold two values as Item1 and Item2.
 * The UI layer maps some of these, such as TenantResponse and Address, into its own models.
 */
namespace TorviTix.GradskoOko.Mobile.Core.Models.Api {
    public class Border {
        public int Id { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
    }

    public class UserChangePassword {
        public int Id { get; set; }
        public string Email { get; set; }
    }

    public class UserRegistration {
        public string Email { get; set; }
        public string Name { get; set; }
        public string Surname { get; set; }
        public string Mobile { get; set; }
        public string Password { get; set; }
    }

    /// <summary>
    /// Through inheritance a User also has Email, Name, Surname, Mobile and Password.
    /// </summary>
    public class User : UserRegistration {
        public int Id { get; set; }
        public int PermissionId { get; set; }
        public string Permission { get; set; }
        public int[] Permits { get; set; }
        public string Remark { get; set; }
    }

    public class LoginResponse {
        public string Status { get; set; }
        public User User { get; set; }

    }

    public class PairBoolString {
        public bool Item1 { get; set; }
        public string Item2 { get; set; }

        /// <summary>
        /// Lets callers write var (ok, text) = pair; the out values are Item1 and then Item2, in
        /// that order.
        /// </summary>
        public void Deconstruct(out bool item1, out string item2) => (item1, item2) = (this.Item1, this.Item2);
    }

    public class TenantResponse {
        public int Id { get; set; }
        public string Name { get; set; }
        public string ActivationCode { get; set; }
        /// <summary>
        /// Typed object rather than string, so consumers get no compile-time type here and must
        /// check it at runtime.
        /// </summary>
        public object Email { get; set; }
        #region Case creation
        /// <summary>
        /// Latitude, Longitude and Locate are nullable; the UI TenantResponse mapping turns a
        /// missing Locate into true.
        /// </summary>
        public double? Latitude { get; set; }
        public double? Longitude { get; set; }
        public string LinkDescription { get; set; }
        public string Link { get; set; }
        public string Subject { get; set; }
        public string Description { get; set; }
        public bool? Locate { get; set; }
        #endregion
        public bool Processing { get; set; }
        public bool Comments { get; set; }
    }

    public class PairStringString {
        public string Item1 { get; set; }
        public string Item2 { get; set; }
    }

    public class SubSystemResponse {
        public int Id { get; set; }
        public int TenantId { get; set; }
        public int SubsystemId { get; set; }
        public string ActivationCode { get; set; }
        public string Subsytem { get; set; }
        public string Name { get; set; }
        public string Color { get; set; }
        public string Email { get; set; }
        public string LandingPage { get; set; }
        public string Logo { get; set; }
        public string BlackAndWhite { get; set; }
        public string LogoSmall { get; set; }
        public string LogoBig { get; set; }
        public string InscriptionImage { get; set; }
        public string SelectionImage { get; set; }
        public string Favicon { get; set; }
        public string MobileInstructions { get; set; }
        public string WatermarkText { get; set; }
        public string WatermarkImage { get; set; }
        public PairStringString Android { get; set; }
        public PairStringString iOs { get; set; }
        public string MyCasesWebPage { get; set; }
        public bool WorkOrders { get; set; }
        public bool Pazigrad { get; set; }
        public string MapStyle { get; set; }
        public string Loader { get; set; }
        #region Response message
        /// <summary>
        /// Carries a response message in the same object as the subsystem settings.
        /// </summary>
        public string Message { get; set; }
        #endregion
    }

    public class Status {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Comment { get; set; }
    }

    public class PairIntString {
        public int Item1 { get; set; }
        public string Item2 { get; set; }
    }

    /// <summary>
    /// Differs from PairIntString only in that Item1 may be null.
    /// </summary>
    public class PairNullableIntString {
        public int? Item1 { get; set; }
        public string Item2 { get; set; }
    }

    /// <summary>
    /// This is not the Xamarin.Essentials Location that the UI location models use; this one has a
    /// string Id.
    /// </summary>
    public class Location {
        public string Id { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
    }

    /// <summary>
    /// CaseDetailsResponse builds its one-line address from Street, HousNo and Localitiy; Report
    /// fills all four fields when it sends a new case.
    /// </summary>
    public class Address {
        public string Street { get; set; }
        public string HousNo { get; set; }
        public string ZipCode { get; set; }
        public string Localitiy { get; set; }
    }
}
