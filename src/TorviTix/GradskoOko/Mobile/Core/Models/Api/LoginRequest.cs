/*
 * Request bodies that each carry a tenant id inherited from Tenant. Every constructor sets
 * TenantId, and the user-detail request also builds a User that holds only the given id.
 */
namespace TorviTix.GradskoOko.Mobile.Core.Models.Api {
    public class Tenant {
        public int TenantId { get; set; }
    }

    public class LoginRequest : Tenant {
        public LoginRequest(int tenantId) {
            TenantId = tenantId;
        }

        public string Email { get; set; }
        public string Password { get; set; }
    }

    public class UserDetailRequest : Tenant {
        public UserDetailRequest(int tenantId, int userId) {
            TenantId = tenantId;
            // Only Id is set on this nested User; all its other fields stay at their defaults.
            User = new User { Id = userId };
        }

        public User User { get; set; }
    }

    public class UserRegisterRequest : Tenant {
        public UserRegisterRequest(int tenantId) {
            TenantId = tenantId;
        }

        public UserRegistration User { get; set; }
    }

    public class UserChangePasswordRequest : Tenant {
        public UserChangePasswordRequest(int tenantId) {
            TenantId = tenantId;
        }

        public UserChangePassword User { get; set; }
    }
}
