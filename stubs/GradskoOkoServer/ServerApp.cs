// Stand-in for the GradskoOko server: POST /{ServiceName}/{resource} for every call of the app's GradskoOkoApi.
namespace GradskoOkoServer;

public static class ServerApp
{
    public const string DefaultUrl = "http://127.0.0.1:5080";

    /// <summary>
    /// Settings: --urls (or ASPNETCORE_URLS), --seed &lt;path&gt; (default seed.json beside the program),
    /// --SubsystemId &lt;n&gt; (the id Tenant/subsystem announces). The Store is registered as a singleton.
    /// </summary>
    public static WebApplication Create(string[] args)
    {
        var builder = WebApplication.CreateBuilder(args);
        if (string.IsNullOrEmpty(builder.Configuration["urls"]))
        {
            builder.WebHost.UseUrls(DefaultUrl);
        }
        builder.Logging.AddFilter("Microsoft.AspNetCore", LogLevel.Warning);
        var store = Store.Load(builder.Configuration["seed"] ?? Path.Combine(AppContext.BaseDirectory, "seed.json"));
        if (int.TryParse(builder.Configuration["SubsystemId"], out var subsystemId))
        {
            store.SubsystemOverride = subsystemId;
        }
        builder.Services.AddSingleton(store);
        var app = builder.Build();
        Map(app, store);
        return app;
    }

    private static IResult Fail(string text) => Results.Text(text, statusCode: StatusCodes.Status404NotFound);

    private static IResult OkOr<T>(T value, string missing) => value == null ? Fail(missing) : Results.Ok(value);

    private static void Map(WebApplication app, Store store)
    {
        // Border
        app.MapPost("/Border/borders", (CaseBody b) =>
            OkOr(store.FindTenant(b.TenantId)?.Border.Select((p, i) => new { Id = i + 1, p.Latitude, p.Longitude }), "Nepoznat grad."));
        app.MapPost("/Border/point-in-polygon", (PointBody b) =>
            Results.Ok(b.Geolocation != null && store.IsInsideTenant(b.TenantId, b.Geolocation.Latitude, b.Geolocation.Longitude)));

        // User
        app.MapPost("/User/login", (LoginBody b) =>
        {
            var user = store.Login(b.Email, b.Password, out var status);
            return Results.Ok(new { Status = status, User = UserOut(user) });
        });
        app.MapPost("/User/user-details", (UserBody b) => OkOr(UserOut(store.FindUser(b.User?.Id ?? 0)), "Nepoznat korisnik."));
        app.MapPost("/User/blocked", (UserBody b) => OkOr(store.FindUser(b.User?.Id ?? 0)?.Blocked, "Nepoznat korisnik."));
        app.MapPost("/User/register", (UserBody b) => Results.Ok(store.Register(b.User)));
        app.MapPost("/User/change-password", (UserBody b) => Results.Ok(store.ChangePassword(b.User?.Email)));

        // Tenant
        app.MapPost("/Tenant/tenants", (TenantBody b) => Results.Ok(store.ListedTenants(b.SubsystemId).Select(TenantOut)));
        app.MapPost("/Tenant/tenant", (TenantBody b) => OkOr(TenantOut(store.FindTenant(b.TenantId)), "Nepoznat grad."));
        app.MapPost("/Tenant/activation", (TenantBody b) =>
            OkOr(TenantOut(store.Activate(b.TenantId, b.SubsystemId, b.Activation)), "Neispravan aktivacijski kod."));
        app.MapPost("/Tenant/subsystem", (TenantBody b) =>
        {
            var tenant = store.FindTenant(b.TenantId);
            var s = store.Data.Subsystem;
            return OkOr(tenant == null ? null : new
            {
                s.Id,
                TenantId = tenant.Id,
                SubsystemId = store.AnnouncedSubsystemId,
                tenant.ActivationCode,
                s.Subsytem,
                s.Name,
                s.Color,
                s.Email,
                s.LandingPage,
                s.MyCasesWebPage,
                s.Android,
                s.iOs,
                s.Message
            }, "Nepoznat grad.");
        });

        // Lists from the seed
        app.MapPost("/Status/status-list", (CaseBody b) => Results.Ok(store.Data.Statuses));
        app.MapPost("/Permit/permits", (PermitBody b) => store.FindTenant(b.TenantId) is { Id: > 0 }
            ? OkOr(store.Permits(b.UserId, b.PermissionId), "Nepoznat korisnik.")
            : Fail("Nepoznat grad."));
        app.MapPost("/Group/group-list", (CaseBody b) => Results.Ok(store.Data.Groups.Select(g => new { g.Id, g.Name, g.Remark })));
        app.MapPost("/Classification/classification-list", (CaseBody b) =>
            Results.Ok(store.FindGroup(b.GroupId)?.Classifications ?? []));
        app.MapPost("/Object/object-list", (CaseBody b) => Results.Ok(store.Objects(b.TenantId)));

        // Case
        app.MapPost("/Case/my-cases", (CaseBody b) => Results.Ok(store.MyCases(b).Select(c => CaseOut(store, c))));
        app.MapPost("/Case/user-cases-status", (CaseBody b) => Results.Ok(store.CountByStatus(b.TenantId, b.UserId)));
        app.MapPost("/Case/case-details", (CaseBody b) => OkOr(CaseOut(store, store.FindCase(b.TenantId, b.CaseId)), "Prijava ne postoji."));
        app.MapPost("/Case/new-case", (NewCaseBody b) =>
        {
            var created = store.NewCase(b, out var error);
            if (created == null)
            {
                store.Print($"NEW CASE REFUSED: {error}");
            }
            return Results.Ok(created?.Id ?? -1);
        });
        app.MapPost("/Case/assign-case", (CaseBody b) => Results.Ok(store.AssignCase(b.TenantId, b.CaseId)));
        app.MapPost("/Case/close-case", (CaseBody b) => Results.Ok(store.CloseCase(b.TenantId, b.CaseId, b.UserId, b.Resolved, null, null)));
        app.MapPost("/Case/close-case-with-image", (CaseBody b) =>
            Results.Ok(store.CloseCase(b.TenantId, b.CaseId, b.UserId, b.Resolved, b.Comment, b.Images)));

        // Comment
        app.MapPost("/Comment/comment-list", (CaseBody b) =>
            OkOr(store.Comments(b.TenantId, b.CaseId)?.Select(c => new
            {
                c.Id,
                c.UserId,
                User = store.UserName(c.UserId),
                c.StatusId,
                Status = store.StatusName(c.StatusId),
                c.Date,
                c.Comment,
                c.Public,
                Received = true,
                Read = false,
                Deleted = false
            }), "Prijava ne postoji."));
        app.MapPost("/Comment/save-comment", (SaveCommentBody b) =>
            Results.Ok(b.Comment != null && store.AddComment(b.TenantId, b.CaseId, b.Comment.UserId, b.Comment.Date, b.Comment.Comment)));

        // Image
        app.MapPost("/Image/insert-image", (CaseBody b) => Results.Ok(store.AddImages(b.TenantId, b.CaseId, b.Images)));
        app.MapPost("/Image/image-list", (CaseBody b) => OkOr(store.Images(b.TenantId, b.CaseId), "Prijava ne postoji."));

        // Document
        app.MapPost("/Document/document-list", (CaseBody b) =>
            Results.Ok(store.Documents(b.TenantId, b.CaseId, b.File).Select(d => new { d.Id, d.Name })));
        app.MapPost("/Document/view-document", (DocumentBody b) =>
            OkOr(store.FindDocument(b.TenantId, b.Image?.Id ?? 0) is { } document ? System.Text.Encoding.UTF8.GetBytes(document.Content ?? "") : null,
                "Dokument ne postoji."));

        // Error
        app.MapPost("/Error/error", (ErrorBody b) =>
        {
            store.LogError(b);
            return Results.Ok(true);
        });
    }

    private static object TenantOut(TenantData t) => t == null ? null : new
    {
        t.Id,
        t.Name,
        t.ActivationCode,
        t.Email,
        t.Latitude,
        t.Longitude,
        t.LinkDescription,
        t.Link,
        t.Subject,
        t.Description,
        t.Locate,
        t.Processing,
        t.Comments
    };

    /// <summary>
    /// The user as the app reads it, without the password.
    /// </summary>
    private static object UserOut(UserData u) => u == null ? null : new
    {
        u.Id,
        u.Email,
        u.Name,
        u.Surname,
        u.Mobile,
        u.PermissionId,
        u.Permission,
        Permits = u.Permits ?? [],
        u.Remark
    };

    /// <summary>
    /// The app's CaseDetailResponse: dates as round-trip strings, Group/Status/User/Classification as (id, name) pairs.
    /// </summary>
    private static object CaseOut(Store store, CaseData c)
    {
        if (c == null)
        {
            return null;
        }
        var classification = c.ClassificationId is int id ? store.FindClassification(id) : null;
        return new
        {
            c.Id,
            Date = c.Date.ToString("o"),
            Modified = c.Modified.ToString("o"),
            c.Subject,
            Group = new Pair<int, string>(c.GroupId, store.FindGroup(c.GroupId)?.Name),
            Classification = classification == null ? null : new Pair<int, string>(classification.Id, classification.Name),
            Status = new Pair<int, string>(c.StatusId, store.StatusName(c.StatusId)),
            User = new Pair<int, string>(c.UserId, store.UserName(c.UserId)),
            c.Description,
            c.Address
        };
    }
}
