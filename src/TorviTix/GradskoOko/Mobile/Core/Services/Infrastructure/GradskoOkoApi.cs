/*
 * Exposes the server's endpoints as typed async methods. Each one builds a request body, posts it
 * through IApiService under a service name and resource string taken from the nested Service
 * constants, and turns the reply into an ApiResponse. Most bodies carry the tenant id, which is
 * read from IConfigurationService at call time, so a changed configuration applies to the next
 * request. Transport failures and missing or rejecting payloads collapse into a new ApiResponse
 * with IsSuccess false, which drops any error text except in login and registration. The class
 * keeps no state beyond the two injected services, so its methods can be called in any order.
 */
using TorviTix.GradskoOko.Mobile.Core.Extensions;
using TorviTix.GradskoOko.Mobile.Core.Interfaces;
using TorviTix.GradskoOko.Mobile.Core.Interfaces.Infrastructure;
using TorviTix.GradskoOko.Mobile.Core.Models.Api;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace TorviTix.GradskoOko.Mobile.Core.Services.Infrastructure
{
    /// <summary>
    /// Callers get either the service's own response object or a freshly built one. Code that
    /// compares or caches responses must not assume either one.
    /// </summary>
    public class GradskoOkoApi : IGradskoOkoApi
    {
        #region Service strings
        /// <summary>
        /// Each nested class pairs a ServiceName with the Resource names under it, and both are
        /// passed as the first two arguments to IApiService.Post. Renaming a value changes the
        /// request target, so these strings must match the server exactly.
        /// </summary>
        public static class Service
        {
            #region Border api
            public static class Border
            {
                public static readonly string ServiceName = "Border";
                public static class Resource
                {
                    public static readonly string Borders = "borders";
                    public static readonly string PointInPolygon = "point-in-polygon";
                }
            }
            #endregion

            #region User api
            public static class User
            {
                public static readonly string ServiceName = "User";
                public static class Resource
                {
                    public static readonly string Login = "login";
                    public static readonly string UserDetails = "user-details";
                    public static readonly string Blocked = "blocked";
                    public static readonly string ChangePassword = "change-password";
                    public static readonly string Register = "register";
                }
                
            }
            #endregion

            #region Tenant api
            public static class Tenant
            {
                public static readonly string ServiceName = "Tenant";
                public static class Resource
                {
                    public static readonly string Tenants = "tenants";
                    public static readonly string Tenant = "tenant";
                    public static readonly string Subsystem = "subsystem";
                    public static readonly string Activation = "activation";
                }

            }
            #endregion

            #region Status api
            public static class Status
            {
                public static readonly string ServiceName = "Status";
                public static class Resource
                {
                    public static readonly string StatusList = "status-list";
                }

            }
            #endregion

            #region Permit api
            public static class Permit
            {
                public static readonly string ServiceName = "Permit";
                public static class Resource
                {
                    public static readonly string Permits = "permits";
                }

            }
            #endregion

            #region Case api
            public static class Case
            {
                public static readonly string ServiceName = "Case";
                public static class Resource
                {
                    public static readonly string MyCases = "my-cases";
                    public static readonly string UserCasesStatus = "user-cases-status";
                    public static readonly string CaseDetails = "case-details";
                    public static readonly string NewCase = "new-case";
                    public static readonly string AssignCase = "assign-case";
                    public static readonly string CloseCase = "close-case";
                    public static readonly string CloseCaseWithImage = "close-case-with-image";
                }
            }
            #endregion

            #region Group api
            public static class Group
            {
                public static readonly string ServiceName = "Group";
                public static class Resource
                {
                    public static readonly string GroupList = "group-list";
                }
            }
            #endregion

            #region Classification api
            public static class Classification
            {
                public static readonly string ServiceName = "Classification";
                public static class Resource
                {
                    public static readonly string ClassificationList = "classification-list";
                }
            }
            #endregion

            #region Comment api
            public static class Comment
            {
                public static readonly string ServiceName = "Comment";
                public static class Resource
                {
                    public static readonly string CommentList = "comment-list";
                    public static readonly string SaveComment = "save-comment";
                }
            }
            #endregion

            #region Document api
            public static class Document
            {
                public static readonly string ServiceName = "Document";
                public static class Resource
                {
                    public static readonly string ViewDocument = "view-document";
                    public static readonly string DocumentList = "document-list";
                }
            }
            #endregion

            #region Image api
            public static class Image
            {
                public static readonly string ServiceName = "Image";
                public static class Resource
                {
                    public static readonly string ImageList = "image-list";
                    public static readonly string InsertImage = "insert-image";
                }
            }
            #endregion

            #region Error api
            public static class Error
            {
                public static readonly string ServiceName = "Error";
                public static class Resource
                {
                    public static readonly string Error = "error";
                }
            }
            #endregion

            #region GradskoOkoObject api
            public static class GradskoOkoObject
            {
                /// <summary>
                /// The service name is "Object", not the class name, so requests from ObjectList go
                /// to that service.
                /// </summary>
                public static readonly string ServiceName = "Object";
                public static class Resource
                {
                    public static readonly string ObjectList = "object-list";
                }
            }
            #endregion
        }

        #endregion

        /// <summary>
        /// Every request goes through this service, which handles transport and deserializes the
        /// reply into the requested type.
        /// </summary>
        private readonly IApiService _apiService;
        /// <summary>
        /// This supplies TenantId and SubsystemId, and it is read again on every request rather
        /// than cached.
        /// </summary>
        private readonly IConfigurationService _configurationService;

        #region Ctor
        /// <summary>
        /// Neither argument is checked, so a null service only fails with NullReferenceException at
        /// the first request that uses it.
        /// </summary>
        public GradskoOkoApi(IApiService apiService, IConfigurationService configurationService)
        {
            _apiService = apiService;
            _configurationService = configurationService;
        }

        #endregion

        #region Border methods
        /// <summary>
        /// The body holds only the configured tenant id.
        /// </summary>
        public async Task<ApiResponse<Border[]>> GetBorders(CancellationToken ct)
        {
            var input = new
            {
                tenantId = _configurationService.TenantId
            };

            var response = await _apiService.Post<object, Border[]>(Service.Border.ServiceName, Service.Border.Resource.Borders, input, ct: ct);

            // An empty array is not null, so a tenant with no borders still counts as success.
            if (!response.IsSuccess || response.Data == null)
            {
                return new ApiResponse<Border[]>()
                {
                    IsSuccess = false
                };
            }

            // On success the service's response object is returned unchanged, along with whatever
            // else it carries.
            return response;
        }

        /// <summary>
        /// The body nests the coordinates under geolocation, next to the tenant id.
        /// </summary>
        public async Task<ApiResponse<bool>> GetPointInPolygon(double latitude, double longitude, CancellationToken ct)
        {
            var input = new
            {
                tenantId = _configurationService.TenantId,
                geolocation = new
                {
                    Latitude = latitude,
                    Longitude = longitude,
                }
            };

            // The reply is typed object because the server sends a bare JSON value rather than a
            // wrapped model.
            var response = await _apiService.Post<object, object>(Service.Border.ServiceName, Service.Border.Resource.PointInPolygon, input, ct: ct);

            if (!response.IsSuccess || response.Data == null)
            {
                return new ApiResponse<bool>()
                {
                    IsSuccess = false
                };
            }

            // Only a boxed true gives Data true. A boxed false, a number or a string gives false
            // while IsSuccess stays true, so callers cannot tell an unexpected reply type from a
            // point outside the borders.
            return new ApiResponse<bool>()
            {
                IsSuccess = true,
                Data = response.Data is bool flag && flag
            };
        }
        #endregion

        #region User methods
        /// <summary>
        /// LoginRequest takes the tenant id in its constructor, and the email and password are set
        /// as properties.
        /// </summary>
        public async Task<ApiResponse<User>> Login(string username, string password, CancellationToken ct)
        {
            var input = new LoginRequest(_configurationService.TenantId)
            {
                Email = username,
                Password = password
            };

            var response = await _apiService.Post<LoginRequest, LoginResponse>(Service.User.ServiceName, Service.User.Resource.Login, input, ct: ct);

            // A reply without a User counts as failure even when the transport succeeded, for
            // example a body that carries only a status.
            if (!response.IsSuccess || response.Data?.User == null)
            {
                return new ApiResponse<User>()
                {
                    IsSuccess = false,
                    ErrorMessage = response.Data?.Status ?? string.Empty
                };
            }

            // Only the User is kept, and the rest of LoginResponse, such as Status, is dropped on
            // success.
            return new ApiResponse<User>()
            {
                IsSuccess = true,
                Data = response.Data?.User
            };
        }

        /// <summary>
        /// UserDetailRequest is built from the tenant id and the user id, and the same request type
        /// is reused by GetIsUserBlocked.
        /// </summary>
        public async Task<ApiResponse<User>> GetUserDetails(int userId, CancellationToken ct)
        {
            var input = new UserDetailRequest(_configurationService.TenantId, userId);

            var response = await _apiService.Post<UserDetailRequest, User>(Service.User.ServiceName, Service.User.Resource.UserDetails, input, ct: ct);

            if (!response.IsSuccess || response.Data == null)
            {
                return new ApiResponse<User>()
                {
                    IsSuccess = false,
                };
            }

            return new ApiResponse<User>()
            {
                IsSuccess = true,
                Data = response.Data
            };
        }

        /// <summary>
        /// This posts the same request as GetUserDetails but to the blocked resource, and the raw
        /// reply is read as a bool.
        /// </summary>
        public async Task<ApiResponse<bool>> GetIsUserBlocked(int userId, CancellationToken ct)
        {
            var input = new UserDetailRequest(_configurationService.TenantId, userId);

            var response = await _apiService.Post<UserDetailRequest, object>(Service.User.ServiceName, Service.User.Resource.Blocked, input, ct: ct);

            // A null reply is failure, but any non-null reply counts as success. The bool check
            // below then decides Data.
            if (!response.IsSuccess || response.Data == null)
            {
                return new ApiResponse<bool>()
                {
                    IsSuccess = false
                };
            }
            return new ApiResponse<bool>()
            {
                IsSuccess = true,
                Data = response.Data is bool flag && flag
            };
        }

        /// <summary>
        /// The registration fields are wrapped in a UserRegistration under User, and the phone
        /// number goes to Mobile.
        /// </summary>
        public async Task<ApiResponse<PairBoolString>> Register(string username, string password, string firstName, string lastName, string phone, CancellationToken ct)
        {
            var input = new UserRegisterRequest(_configurationService.TenantId)
            {
                User = new UserRegistration()
                {
                    Email = username,
                    Password = password,
                    Name = firstName,
                    Surname = lastName,
                    Mobile = phone
                }
            };

            var response = await _apiService.Post<UserRegisterRequest, PairBoolString>(Service.User.ServiceName, Service.User.Resource.Register, input, ct: ct);

            // Registration fails when the transport fails, when no body comes back, or when Item1
            // of the reply is false. For example, a reply of (false, text) gives IsSuccess false
            // with that text as ErrorMessage.
            if (!response.IsSuccess || response.Data == null || !response.Data.Item1)
            {
                return new ApiResponse<PairBoolString>()
                {
                    IsSuccess = false,
                    ErrorMessage = response?.Data?.Item2 ?? string.Empty
                };
            }

            // A success passes the whole pair back, so Item2 is still there for callers that show
            // a confirmation.
            return new ApiResponse<PairBoolString>()
            {
                IsSuccess = true,
                Data = response.Data
            };
        }

        /// <summary>
        /// This posts to the change-password resource with only the user id and email in a
        /// UserChangePassword. It sends no new password.
        /// </summary>
        public async Task<ApiResponse<PairBoolString>> RequestNewPassword(int userId, string username, CancellationToken ct)
        {
            var input = new UserChangePasswordRequest(_configurationService.TenantId)
            {
                User = new UserChangePassword()
                {
                    Id = userId, 
                    Email = username
                }
            };

            var response = await _apiService.Post<UserChangePasswordRequest, PairBoolString>(Service.User.ServiceName, Service.User.Resource.ChangePassword, input, ct: ct);

            // Unlike Register, this does not check Item1. A reply of (false, text) counts as
            // success, so the caller must read Data.Item1.
            if (!response.IsSuccess || response.Data == null)
            {
                return new ApiResponse<PairBoolString>()
                {
                    IsSuccess = false,
                    ErrorMessage = response?.Data?.Item2 ?? string.Empty
                };
            }

            return new ApiResponse<PairBoolString>()
            {
                IsSuccess = true,
                Data = response.Data
            };
        }
        #endregion

        #region Tenant methods
        /// <summary>
        /// Unlike the other methods, this ignores the configured TenantId. It sends tenantId 0, the
        /// configured SubsystemId, a fixed activation literal and twoWay true.
        /// </summary>
        public async Task<ApiResponse<TenantResponse[]>> GetTenants(CancellationToken ct)
        {
            var input = new
            {
                tenantId = 0,
                subsystemId = _configurationService.SubsystemId,
                activation = "string",
                twoWay = true
            };

            var response = await _apiService.Post<object, TenantResponse[]>(Service.Tenant.ServiceName, Service.Tenant.Resource.Tenants, input, ct: ct);

            if (!response.IsSuccess || response.Data == null)
            {
                return new ApiResponse<TenantResponse[]>()
                {
                    IsSuccess = false
                };
            }

            return response;
        }

        /// <summary>
        /// This uses the caller's tenantId instead of the configured one, so it can look up any
        /// tenant by id.
        /// </summary>
        public async Task<ApiResponse<TenantResponse>> GetTenant(int tenantId, CancellationToken ct)
        {
            var input = new
            {
                tenantId = tenantId
            };

            var response = await _apiService.Post<object, TenantResponse>(Service.Tenant.ServiceName, Service.Tenant.Resource.Tenant, input, ct: ct);

            if (!response.IsSuccess || response.Data == null)
            {
                return new ApiResponse<TenantResponse>()
                {
                    IsSuccess = false
                };
            }

            return response;
        }
        /// <summary>
        /// The configured tenant id selects which subsystem is returned.
        /// </summary>
        public async Task<ApiResponse<SubSystemResponse>> GetSubsystem(CancellationToken ct)
        {
            var input = new
            {
                tenantId = _configurationService.TenantId
            };

            var response = await _apiService.Post<object, SubSystemResponse>(Service.Tenant.ServiceName, Service.Tenant.Resource.Subsystem, input, ct: ct);

            if (!response.IsSuccess || response.Data == null)
            {
                return new ApiResponse<SubSystemResponse>()
                {
                    IsSuccess = false
                };
            }

            return response;
        }

        /// <summary>
        /// The body matches GetTenants, but here the caller supplies the tenant id and activation
        /// text, and the configured SubsystemId is sent with them.
        /// </summary>
        public async Task<ApiResponse<TenantResponse>> Activation(int tenantId, string activation, CancellationToken ct)
        {
            var input = new
            {
                tenantId = tenantId,
                subsystemId = _configurationService.SubsystemId,
                activation = activation,
                twoWay = true
            };

            var response = await _apiService.Post<object, TenantResponse>(Service.Tenant.ServiceName, Service.Tenant.Resource.Activation, input, ct: ct);

            // Any failure returns a bare failed response with no message, so the caller cannot
            // tell a refused activation from a network error.
            if (!response.IsSuccess || response.Data == null)
            {
                return new ApiResponse<TenantResponse>()
                {
                    IsSuccess = false
                };
            }

            return response;
        }
        #endregion

        #region Status methods
        /// <summary>
        /// This is the tenant-wide status list, with no user filter.
        /// </summary>
        public async Task<ApiResponse<Status[]>> GetStatuses(CancellationToken ct)
        {
            var input = new
            {
                tenantId = _configurationService.TenantId
            };
            var response = await _apiService.Post<object, Status[]>(Service.Status.ServiceName, Service.Status.Resource.StatusList, input, ct: ct);

            if (!response.IsSuccess || response.Data == null)
            {
                return new ApiResponse<Status[]>()
                {
                    IsSuccess = false
                };
            }

            return response;
        }
        #endregion

        #region Permit methods
        /// <summary>
        /// The user and permission ids go into the body next to the tenant id. The reply is a list
        /// of integer ids, and an empty array counts as success.
        /// </summary>
        public async Task<ApiResponse<int[]>> GetPermits(int userId, int permissionId, CancellationToken ct)
        {
            var input = new
            {
                tenantId = _configurationService.TenantId,
                userId,
                permissionId
            };
            var response = await _apiService.Post<object, int[]>(Service.Permit.ServiceName, Service.Permit.Resource.Permits, input, ct: ct);

            if (!response.IsSuccess || response.Data == null)
            {
                return new ApiResponse<int[]>()
                {
                    IsSuccess = false
                };
            }

            return response;
        }
        #endregion

        #region Case methods
        /// <summary>
        /// Every filter argument goes into the body as given. The dates are converted to UTC text:
        /// a value whose Kind is Utc is formatted directly, and any other Kind passes through
        /// AsUniversalTime first. Both are written in the round-trip "o" format.
        /// </summary>
        public async Task<ApiResponse<CaseDetailResponse[]>> MyCases(int userId, int groupId, int classificationId, int statusId, bool resolved, DateTime dateFrom, DateTime dateTo, CancellationToken ct)
        {
            var input = new
            {
                tenantId = _configurationService.TenantId,
                userId,
                groupId,
                classificationId,
                statusId,
                resolved,
                dateFrom = (dateFrom.Kind == DateTimeKind.Utc ? dateFrom : dateFrom.AsUniversalTime()).ToString("o"),
                dateTo = (dateTo.Kind == DateTimeKind.Utc ? dateTo : dateTo.AsUniversalTime()).ToString("o")
            };
            var response = await _apiService.Post<object, CaseDetailResponse[]>(Service.Case.ServiceName, Service.Case.Resource.MyCases, input, ct: ct);

            if (!response.IsSuccess || response.Data == null)
            {
                return new ApiResponse<CaseDetailResponse[]>()
                {
                    IsSuccess = false
                };
            }

            return response;
        }

        /// <summary>
        /// The body holds the tenant and user ids, and the reply model is returned unchanged on
        /// success.
        /// </summary>
        public async Task<ApiResponse<UserCaseStatus>> GetCaseStatus(int userId, CancellationToken ct)
        {
            var input = new
            {
                tenantId = _configurationService.TenantId,
                userId
            };
            var response = await _apiService.Post<object, UserCaseStatus>(Service.Case.ServiceName, Service.Case.Resource.UserCasesStatus, input, ct: ct);

            if (!response.IsSuccess || response.Data == null)
            {
                return new ApiResponse<UserCaseStatus>()
                {
                    IsSuccess = false
                };
            }

            return response;
        }

        /// <summary>
        /// The body holds the tenant id and case id, and a null reply means the case came back
        /// empty.
        /// </summary>
        public async Task<ApiResponse<CaseDetailResponse>> GetCaseDetails(int caseId, CancellationToken ct)
        {
            var input = new
            {
                tenantId = _configurationService.TenantId,
                caseId
            };
            var response = await _apiService.Post<object, CaseDetailResponse>(Service.Case.ServiceName, Service.Case.Resource.CaseDetails, input, ct: ct);

            if (!response.IsSuccess || response.Data == null)
            {
                return new ApiResponse<CaseDetailResponse>()
                {
                    IsSuccess = false
                };
            }

            return response;
        }

        /// <summary>
        /// This builds the full NewCaseRequestDTO from loose arguments. The other overload posts a
        /// payload the caller has already built.
        /// </summary>
        public async Task<ApiResponse<long>> NewCase(
                int userId, 
                int classificationId,
                int groupId,
                int statusId,
                int typeId,
                string subject,
                string description,
                double latitude,
                double longitude,
                string street,
                string houseNo,
                string locality,
                string zipCode,
                ClientDevice clientDevice,
		    CancellationToken ct)
        {
            // Date is stamped here as the current UTC time in the "o" format, so callers cannot
            // set the report time. A classificationId of 0 is sent as null, and SourceId is the
            // numeric value of clientDevice.
            var input = new NewCaseRequestDTO()
            {
                TenantId = _configurationService.TenantId,
                Date = DateTime.UtcNow.ToString("o"),
                UserId = userId,
                ClassificationId = classificationId == default(int) ? (int?)null : classificationId,
                SourceId = (int)clientDevice,
                GroupId = groupId,
                StatusId = statusId,
                TypeId = typeId,
                Description = description,
                Subject = subject,
                Latitude = latitude,
                Longitude = longitude,
                Adress = new Address()
                {
                    Street = street,
                    HousNo = houseNo,
                    Localitiy = locality,
                    ZipCode = zipCode
                }
            };
            // The reply is typed object, so the id arrives as whatever boxed value the
            // deserializer produced.
            var response = await _apiService.Post<NewCaseRequestDTO, object>(Service.Case.ServiceName, Service.Case.Resource.NewCase, input, ct: ct);

            // The server reports rejection as -1, which Json.NET reads as a long. Other values are
            // taken as the new case id.
            if (!response.IsSuccess || (response.Data is long result && result == -1))
            {
                return new ApiResponse<long>()
                {
                    IsSuccess = false
                };
            }
            // The returned id is the boxed long from the reply. For example, a reply of 42 gives
            // Data 42, while -1 was already turned into failure above.
            return new ApiResponse<long>()
            {
                IsSuccess = true,
                Data = (long)response.Data
            };
        }

        /// <summary>
        /// The payload is posted as given. TenantId, Date and the other fields are not filled in
        /// here, so the caller must set them.
        /// </summary>
        public async Task<ApiResponse<long>> NewCase(
                NewCaseRequestDTO payload,
            CancellationToken ct)
        {
            var response = await _apiService.Post<NewCaseRequestDTO, object>(Service.Case.ServiceName, Service.Case.Resource.NewCase, payload, ct: ct);

            // The -1 check works the same way as in the other NewCase overload.
            if (!response.IsSuccess || (response.Data is long result && result == -1))
            {
                return new ApiResponse<long>()
                {
                    IsSuccess = false
                };
            }
            return new ApiResponse<long>()
            {
                IsSuccess = true,
                Data = (long)response.Data
            };
        }

        /// <summary>
        /// Only a transport failure or an explicit false counts as failure. A null or non-bool
        /// reply counts as success.
        /// </summary>
        public async Task<ApiResponse<bool>> AssignCase(long caseId, CancellationToken ct)
        {
            var input = new
            {
                tenantId = _configurationService.TenantId,
                caseId = caseId
            };
            var response = await _apiService.Post<object, object>(Service.Case.ServiceName, Service.Case.Resource.AssignCase, input, ct: ct);

            if (!response.IsSuccess || (response.Data is bool result && !result))
            {
                return new ApiResponse<bool>()
                {
                    IsSuccess = false
                };
            }
            // The as-cast yields null for any non-bool reply, and ?? then supplies true. For
            // example, a null reply gives Data true.
            return new ApiResponse<bool>()
            {
                IsSuccess = true,
                Data = response.Data as bool? ?? true
            };
        }

        /// <summary>
        /// The body holds the tenant, user and case ids and the resolved flag.
        /// </summary>
        public async Task<ApiResponse<PairBoolString>> CloseCase(int userId, long caseId, bool resolved, CancellationToken ct)
        {
            var input = new
            {
                tenantId = _configurationService.TenantId,
                userId,
                caseId,
                resolved
            };

            var response = await _apiService.Post<object, PairBoolString>(Service.Case.ServiceName, Service.Case.Resource.CloseCase, input, ct: ct);

            // Only a missing body is failure. A pair with Item1 false is returned as success, so
            // callers must read Data.Item1 themselves.
            if (!response.IsSuccess || response.Data == null)
            {
                return new ApiResponse<PairBoolString>()
                {
                    IsSuccess = false
                };
            }

            return response;
        }

        /// <summary>
        /// The caller-built payload is posted typed as object, and no tenant id is added here.
        /// </summary>
        public async Task<ApiResponse<PairBoolString>> CloseCaseWithImage(CloseCaseRequestDTO payload, CancellationToken ct)
        {
            var response = await _apiService.Post<object, PairBoolString>(Service.Case.ServiceName, Service.Case.Resource.CloseCaseWithImage, payload, ct: ct);

            if (!response.IsSuccess || response.Data == null)
            {
                return new ApiResponse<PairBoolString>()
                {
                    IsSuccess = false
                };
            }

            return response;
        }
        #endregion
        #region Classificatin methods
        /// <summary>
        /// The body holds the tenant id and groupId, so the returned classifications belong to that
        /// group.
        /// </summary>
        public async Task<ApiResponse<ClassificationResponse[]>> ClassificationList(int groupId, CancellationToken ct)
        {
            var input = new
            {
                tenantId = _configurationService.TenantId,
                groupId = groupId,
            };

            var response = await _apiService.Post<object, ClassificationResponse[]>(
                Service.Classification.ServiceName,
                Service.Classification.Resource.ClassificationList,
                input,
                ct: ct);

            if (!response.IsSuccess || response.Data == null)
            {
                return new ApiResponse<ClassificationResponse[]>()
                {
                    IsSuccess = false
                };
            }

            return response;
        }
        #endregion

        #region Group methods
        /// <summary>
        /// The body holds only the configured tenant id.
        /// </summary>
        public async Task<ApiResponse<GroupResponse[]>> GroupList(CancellationToken ct)
        {
            var input = new
            {
                tenantId = _configurationService.TenantId
            };

            var response = await _apiService.Post<object, GroupResponse[]>(
                Service.Group.ServiceName,
                Service.Group.Resource.GroupList,
                input,
                ct: ct);

            if (!response.IsSuccess || response.Data == null)
            {
                return new ApiResponse<GroupResponse[]>()
                {
                    IsSuccess = false
                };
            }

            return response;
        }
        #endregion

        #region Comment methods
        /// <summary>
        /// The body holds the tenant id and the case id. An empty comment array counts as success.
        /// </summary>
        public async Task<ApiResponse<CommentResponse[]>> CommentList(long caseId, CancellationToken ct)
        {
            var input = new
            {

                tenantId = _configurationService.TenantId,
                caseId = caseId
            };
            var response = await _apiService.Post<object, CommentResponse[]>(Service.Comment.ServiceName, Service.Comment.Resource.CommentList, input, ct: ct);

            if (!response.IsSuccess || response.Data == null)
            {
                return new ApiResponse<CommentResponse[]>()
                {
                    IsSuccess = false
                };
            }
            return response;
        }

        /// <summary>
        /// The comment goes under a nested comment object. Its date is local time from
        /// DateTime.Now, which the "o" format writes with the local UTC offset. The name flag is
        /// always true.
        /// </summary>
        public async Task<ApiResponse<bool>> SaveComment(int userId, long caseId, string comment, CancellationToken ct)
        {
            var input = new
            {
                tenantId = _configurationService.TenantId,
                caseId = caseId,
                comment = new
                {
                    userId = userId,
                    date = DateTime.Now.ToString("o"),
                    comment = comment,
                    name = true
                }
            };
            var response = await _apiService.Post<object, object>(Service.Comment.ServiceName, Service.Comment.Resource.SaveComment, input, ct: ct);

            // This uses the same lenient rule as AssignCase: only an explicit false or a transport
            // failure fails.
            if (!response.IsSuccess || (response.Data is bool flag && !flag))
            {
                return new ApiResponse<bool>()
                {
                    IsSuccess = false
                };
            }

            // A null or non-bool reply becomes Data true.
            return new ApiResponse<bool>()
            {
                IsSuccess = true,
                Data = response.Data as bool? ?? true
            };
        }
        #endregion

        #region Image methods
        /// <summary>
        /// The images list must not be null, because ToArray is called on it directly. The progress
        /// callback is handed to PostWithProgress, which decides when it is called and with what
        /// values.
        /// </summary>
        public async Task<ApiResponse<bool>> InsertImage(int userId, long caseId, List<byte[]> images, bool watermark, Action<double> progressCallback, CancellationToken ct)
        {
            // The body holds the tenant id, case id, watermark flag and images, but not userId.
            // ToArray copies the list of array references into the body, not the bytes inside each
            // array.
            var input = new
            {
                tenantId = _configurationService.TenantId,
                caseId,
                watermark,
                images = images.ToArray()
            };

            var response = await _apiService.PostWithProgress<object, object>(Service.Image.ServiceName, Service.Image.Resource.InsertImage,
                input, progressCallback, ct: ct);

            // An explicit false or a transport failure is failure. Any other reply, including
            // null, counts as success.
            if (!response.IsSuccess || (response.Data is bool result && !result))
            {
                return new ApiResponse<bool>()
                {
                    IsSuccess = false
                };
            }

            return new ApiResponse<bool>()
            {
                IsSuccess = true,
                Data = response.Data as bool? ?? true
            };
        }

        /// <summary>
        /// Each list element is the raw content of one image for the case.
        /// </summary>
        public async Task<ApiResponse<List<byte[]>>> ImageList(long caseId, CancellationToken ct)
        {
            var input = new
            {
                tenantId = _configurationService.TenantId,
                caseId = caseId
            };
            var response = await _apiService.Post<object, List<byte[]>>(Service.Image.ServiceName, Service.Image.Resource.ImageList, input, ct: ct);

            // A null list is failure, while an empty list counts as success for a case without
            // images.
            if (!response.IsSuccess || response.Data == null)
            {
                return new ApiResponse<List<byte[]>>()
                {
                    IsSuccess = false
                };
            }

            return new ApiResponse<List<byte[]>>()
            {
                IsSuccess = true,
                Data = response.Data
            };
        }
        #endregion

        #region Document methods
        /// <summary>
        /// The file flag is passed through unchanged next to the tenant and case ids.
        /// </summary>
        public async Task<ApiResponse<DocumentResponse[]>> DocumentList(long caseId, bool file, CancellationToken ct)
        {
            var input = new
            {
                tenantId = _configurationService.TenantId,
                caseId = caseId,
                file = file
            };
            var response = await _apiService.Post<object, DocumentResponse[]>(Service.Document.ServiceName, Service.Document.Resource.DocumentList, input, ct: ct);

            if (!response.IsSuccess || response.Data == null)
            {
                return new ApiResponse<DocumentResponse[]>()
                {
                    IsSuccess = false
                };
            }

            return response;
        }

        /// <summary>
        /// The document id is sent as id inside an object named image, not as a top-level
        /// documentId.
        /// </summary>
        public async Task<ApiResponse<byte[]>> ViewDocument(long documentId, CancellationToken ct)
        {
            var input = new
            {
                tenantId = _configurationService.TenantId,
                image = new
                {
                    id = documentId
                }
            };
            var response = await _apiService.Post<object, byte[]>(Service.Document.ServiceName, Service.Document.Resource.ViewDocument, input, ct: ct);

            if (!response.IsSuccess || response.Data == null)
            {
                return new ApiResponse<byte[]>()
                {
                    IsSuccess = false
                };
            }

            return response;
        }
        #endregion

        #region Error methods
        /// <summary>
        /// This reports a client-side error to the server, with the device sent as its numeric enum
        /// value. The return type is the non-generic ApiResponse.
        /// </summary>
        public async Task<ApiResponse> Error(string error, string parameters, string user, string method, ClientDevice clientDevice, CancellationToken ct)
        {
            var input = new
            {
                tenantId = _configurationService.TenantId,
                error,
                parameters,
                user,
                method,
                clientDevice = (int)clientDevice
            };

            var response = await _apiService.Post<object, object>(Service.Error.ServiceName, Service.Error.Resource.Error, input, ct: ct);

            // A null reply counts as failure here, unlike AssignCase or SaveComment, which treat
            // null as success.
            if (!response.IsSuccess || response.Data == null)
            {
                return new ApiResponse()
                {
                    IsSuccess = false
                };
            }

            // The generic response from Post converts to the non-generic ApiResponse the method
            // returns.
            return response;
        }
        #endregion

        #region Object methods
        /// <summary>
        /// The body holds only the configured tenant id, and an empty array counts as success.
        /// </summary>
        public async Task<ApiResponse<GradskoOkoObject[]>> ObjectList(CancellationToken ct)
        {
            var input = new
            {
                tenantId = _configurationService.TenantId
            };
            var response = await _apiService.Post<object, GradskoOkoObject[]>(Service.GradskoOkoObject.ServiceName, Service.GradskoOkoObject.Resource.ObjectList, input, ct: ct);

            if (!response.IsSuccess || response.Data == null)
            {
                return new ApiResponse<GradskoOkoObject[]>()
                {
                    IsSuccess = false
                };
            }

            return response;
        }
        #endregion
    }
}
