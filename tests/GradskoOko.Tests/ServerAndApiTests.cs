/*
 * Exercises each call group of IGradskoOkoApi against the seeded test server and checks both the
 * returned data and the server's refusals. Api starts the harness, sets the tenant and resolves
 * the client. Data blocks on each call and fails the test with the server's ErrorMessage unless
 * the response succeeded. Failure paths are read from IsSuccess and ErrorMessage, never from a
 * thrown exception. Several expected values come from the seed: group and classification ids,
 * tenant codes, user 1's name and the documents.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using TorviTix.GradskoOko.Mobile.Core.Interfaces;
using TorviTix.GradskoOko.Mobile.Core.Interfaces.Infrastructure;
using TorviTix.GradskoOko.Mobile.Core.Models.Api;
using TorviTix.GradskoOko.Mobile.Core.Models.Enum;
using Xunit;
using static GradskoOko.Tests.Harness;

namespace GradskoOko.Tests
{
    /// <summary>
    /// Each call group of GradskoOkoApi through ApiService against the server stand-in, and the
    /// server's rules.
    /// </summary>
    public class ServerAndApiTests
    {
        /// <summary>
        /// Passed to every call, so no request in these tests is ever cancelled.
        /// </summary>
        private static readonly CancellationToken Ct = CancellationToken.None;

        /// <summary>
        /// Start has to come before Resolve, and the tenant id is written to the configuration
        /// before the client is resolved. The default is tenant 1, whose borders, objects and
        /// permits the assertions below expect.
        /// </summary>
        private static IGradskoOkoApi Api(int tenantId = 1)
        {
            Start();
            Resolve<IConfigurationService>().TenantId = tenantId;
            return Resolve<IGradskoOkoApi>();
        }

        /// <summary>
        /// Blocks on the task instead of awaiting, which keeps every test synchronous. The server's
        /// ErrorMessage becomes the assertion's failure text.
        /// </summary>
        private static T Data<T>(Task<ApiResponse<T>> call)
        {
            var response = call.GetAwaiter().GetResult();
            Assert.True(response.IsSuccess, response.ErrorMessage);
            return response.Data;
        }

        /// <summary>
        /// The defaults put classification 11 under group 1, a pair the server accepts. Note that
        /// the call passes classificationId before groupId.
        /// </summary>
        private static long NewCase(IGradskoOkoApi api, int userId = 1, int groupId = 1, int classificationId = 11)
            => Data(api.NewCase(userId, classificationId, groupId, 1, 1, "Rupa na cesti", "Duboka rupa", 45.81, 15.98, "Ilica", "10", "Zagreb", "10000", ClientDevice.Android, Ct));

        [Fact]
        public void Borders()
        {
            var api = Api();
            // The seeded border has six points. The first coordinate pair lies inside tenant 1's
            // polygon and the second lies outside it.
            Assert.Equal(6, Data(api.GetBorders(Ct)).Length);
            Assert.True(Data(api.GetPointInPolygon(45.8131, 15.9775, Ct)));
            Assert.False(Data(api.GetPointInPolygon(43.5081, 16.4402, Ct)));
        }

        [Fact]
        public void Users()
        {
            var api = Api();
            // A fresh Guid makes the address unused, so the first Register must succeed and only
            // the repeat at the next step can meet a taken email.
            var email = $"u{Guid.NewGuid():N}@example.com";
            Assert.True(Data(api.Register(email, "pw", "Iva", "Ivić", "091", Ct)).Item1);
            var taken = api.Register(email, "pw", "Iva", "Ivić", "091", Ct).Result;
            Assert.False(taken.IsSuccess);
            Assert.False(string.IsNullOrEmpty(taken.ErrorMessage));

            var user = Data(api.Login(email, "pw", Ct));
            Assert.Equal("Iva", Data(api.GetUserDetails(user.Id, Ct)).Name);
            Assert.False(Data(api.GetIsUserBlocked(user.Id, Ct)));
            // The server's wrong-password text arrives unchanged in ErrorMessage. The login page
            // test expects the same string in its toast.
            var wrong = api.Login(email, "krivo", Ct).Result;
            Assert.False(wrong.IsSuccess);
            Assert.Equal("Neispravna e-mail adresa ili lozinka.", wrong.ErrorMessage);

            // A new password replaces the old one, so "pw" stops working. An unknown address still
            // yields a successful response, but with Item1 false.
            Assert.True(Data(api.RequestNewPassword(user.Id, email, Ct)).Item1);
            Assert.False(api.Login(email, "pw", Ct).Result.IsSuccess);
            Assert.False(Data(api.RequestNewPassword(0, "nitko@example.com", Ct)).Item1);
        }

        [Fact]
        public void Tenants()
        {
            var api = Api();
            // Activation of Id 0 picks the city by its code alone. Any other Id must be given its
            // own city's code: "ZG2024" works for 1 but fails for 2.
            Assert.Equal(new[] { 0, 1, 2 }, Data(api.GetTenants(Ct)).Select(t => t.Id));
            Assert.Equal("Split", Data(api.GetTenant(2, Ct)).Name);
            Assert.Equal(1, Data(api.GetSubsystem(Ct)).SubsystemId);
            Assert.Equal("Rijeka", Data(api.Activation(0, "RI2024", Ct)).Name);
            Assert.Equal("Zagreb", Data(api.Activation(1, "ZG2024", Ct)).Name);
            Assert.False(api.Activation(0, "KRIVO", Ct).Result.IsSuccess);
            Assert.False(api.Activation(2, "ZG2024", Ct).Result.IsSuccess);
        }

        [Fact]
        public void ListsFromTheSeed()
        {
            var api = Api();
            // Statuses must match the CaseStatus enum's values in declaration order.
            Assert.Equal(Enum.GetValues(typeof(CaseStatus)).Cast<CaseStatus>().Select(s => (int)s), Data(api.GetStatuses(Ct)).Select(s => s.Id));
            Assert.Equal(new[] { 1, 2, 3 }, Data(api.GroupList(Ct)).Select(g => g.Id));
            // Group 2 owns classifications 21 and 22, which is why 21 is refused under group 1
            // further down.
            Assert.Equal(new[] { 21, 22 }, Data(api.ClassificationList(2, Ct)).Select(c => c.Id));
            Assert.All(Data(api.ObjectList(Ct)), o => Assert.True(Server.IsInsideTenant(1, o.Latitude, o.Longitude)));
            // User 1 holds permits 1 to 3 and user 2 holds none.
            Assert.Equal(new[] { 1, 2, 3 }, Data(api.GetPermits(1, 0, Ct)));
            Assert.Empty(Data(api.GetPermits(2, 0, Ct)));
        }

        [Fact]
        public void ACaseIsCreatedListedWithItsImagesForwardedAndClosed()
        {
            var api = Api();
            var id = NewCase(api);
            // Byte 250 is above 127, so the assertion also checks that high bytes return
            // unchanged.
            var image = new byte[] { 1, 2, 3, 250 };
            // Collects every value the upload reports. The first must be 0 and the last 1.
            var progress = new List<double>();
            Assert.True(Data(api.InsertImage(1, id, new List<byte[]> { image }, false, progress.Add, Ct)));
            Assert.Equal(0, progress.First());
            Assert.Equal(1, progress.Last());
            Assert.Equal(image, Assert.Single(Data(api.ImageList(id, Ct))));

            // The window from yesterday to today contains the case that was just created.
            var listed = Data(api.MyCases(1, 0, 0, 0, false, DateTime.Today.AddDays(-1), DateTime.Today, Ct));
            var mine = Assert.Single(listed, c => c.Id == id);
            Assert.Equal((1, 11, 1), (mine.Group.Item1, mine.Classification.Item1, mine.Status.Item1));
            Assert.Equal("Ilica", Data(api.GetCaseDetails((int)id, Ct)).Address.Street);

            // AssignCase moves the case to Forwarded. Closing it without resolving gives Refused,
            // and a second close of the same case reports Item1 false.
            Assert.True(Data(api.AssignCase(id, Ct)));
            Assert.Equal((int)CaseStatus.Forwarded, Data(api.GetCaseDetails((int)id, Ct)).Status.Item1);
            Assert.True(Data(api.CloseCase(1, id, false, Ct)).Item1);
            Assert.Equal((int)CaseStatus.Refused, Data(api.GetCaseDetails((int)id, Ct)).Status.Item1);
            Assert.False(Data(api.CloseCase(1, id, true, Ct)).Item1);

            var solved = NewCase(api);
            // Closing with Resolved true sets Resolved and stores the comment as the case's last
            // comment plus one image. GetCaseStatus then counts at least this case as resolved.
            Assert.True(Data(api.CloseCaseWithImage(new CloseCaseRequestDTO { TenantId = 1, CaseId = (int)solved, UserId = 1, Comment = "Riješeno", Resolved = true, Images = new List<byte[]> { image } }, Ct)).Item1);
            Assert.Equal((int)CaseStatus.Resolved, Data(api.GetCaseDetails((int)solved, Ct)).Status.Item1);
            Assert.Equal("Riješeno", Data(api.CommentList(solved, Ct)).Last().Comment);
            Assert.Single(Data(api.ImageList(solved, Ct)));
            Assert.True(Data(api.GetCaseStatus(1, Ct)).Resolved >= 1);

            // The server refuses a classification of another group with -1.
            Assert.False(api.NewCase(1, 21, 1, 1, 1, "Rupa", "Opis", 45.81, 15.98, "Ilica", "10", "Zagreb", "10000", ClientDevice.Android, Ct).Result.IsSuccess);
            // The DTO form of NewCase is refused for the same mismatched group and classification.
            Assert.False(api.NewCase(new NewCaseRequestDTO { TenantId = 1, UserId = 1, GroupId = 1, ClassificationId = 21, Subject = "Rupa" }, Ct).Result.IsSuccess);
        }

        [Fact]
        public void CommentsAreKept()
        {
            var api = Api();
            var id = NewCase(api);
            Assert.True(Data(api.SaveComment(1, id, "Prvi komentar", Ct)));
            var comment = Assert.Single(Data(api.CommentList(id, Ct)));
            // The comment is attributed to user 1, whom the seed names "Marko Horvat".
            Assert.Equal(("Prvi komentar", 1, "Marko Horvat"), (comment.Comment, comment.UserId, comment.User));
        }

        [Fact]
        public void Documents()
        {
            var api = Api();
            var document = Data(api.DocumentList(0, false, Ct)).First();
            Assert.NotEmpty(Data(api.ViewDocument(document.Id, Ct)));
            // Id 999 is not a seeded document, so viewing it fails.
            Assert.False(api.ViewDocument(999, Ct).Result.IsSuccess);
        }

        [Fact]
        public void ErrorsReachTheServersLog()
        {
            var api = Api();
            var log = new StringWriter();
            // Server output is captured here. The finally block restores TextWriter.Null, so no
            // later test writes into this writer.
            Server.Output = log;
            try
            {
                Resolve<IErrorLoggerService>().LogError("Kvar", "p=1", Ct, "Metoda").GetAwaiter().GetResult();
            }
            finally
            {
                Server.Output = TextWriter.Null;
            }
            Assert.Contains("ERROR LOG:", log.ToString());
            Assert.Contains("Kvar", log.ToString());
            Assert.Contains("Metoda", log.ToString());
        }

        [Fact]
        public void ANetworkFailureIsAnAnswerNotAnException()
        {
            var api = Api(tenantId: 77);
            // A post to a route the server lacks comes back as a failed response with NotFound,
            // not as an exception. GetBorders for tenant 77 likewise only reports failure.
            var response = Resolve<IApiService>().Post<object, object>("Nema", "servera", new { }, Ct).Result;
            Assert.False(response.IsSuccess);
            Assert.Equal(System.Net.HttpStatusCode.NotFound, response.StatusCode);

            Assert.False(api.GetBorders(Ct).Result.IsSuccess);
        }
    }
}
