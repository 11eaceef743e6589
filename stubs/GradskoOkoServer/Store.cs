// Stand-in for the GradskoOko server: the in-memory state seeded from seed.json and the rules the endpoints apply.
using System.Globalization;
using System.Security.Cryptography;
using System.Text.Json;

namespace GradskoOkoServer;

public class Store
{
    public const int UpdateStatusPermit = 3;

    public static readonly JsonSerializerOptions JsonOptions = new(JsonSerializerDefaults.Web)
    {
        ReadCommentHandling = JsonCommentHandling.Skip,
        AllowTrailingCommas = true
    };

    private readonly object _lock = new();
    private long _lastCaseId;
    private int _lastUserId;
    private int _lastCommentId;

    public Store(Seed data)
    {
        Data = data;
        _lastCaseId = data.Cases.Select(c => c.Id).DefaultIfEmpty().Max();
        _lastUserId = data.Users.Select(u => u.Id).DefaultIfEmpty().Max();
        _lastCommentId = data.Cases.SelectMany(c => c.Comments).Select(c => c.Id).DefaultIfEmpty().Max();
    }

    public static Store Load(string path) => new(JsonSerializer.Deserialize<Seed>(File.ReadAllText(path), JsonOptions));

    public Seed Data { get; }

    /// <summary>
    /// When set, Tenant/subsystem announces this id instead of the seed's (provokes the app's install prompt).
    /// </summary>
    public int? SubsystemOverride { get; set; }

    /// <summary>
    /// Where the error log and the mail stand-in write; the console when null.
    /// </summary>
    public TextWriter Output { get; set; }

    public int SubsystemId => Data.Subsystem.SubsystemId;

    public int AnnouncedSubsystemId => SubsystemOverride ?? SubsystemId;

    public void Print(string line) => (Output ?? Console.Out).WriteLine(line);

    #region Tenants
    public List<TenantData> ListedTenants(int subsystemId) =>
        subsystemId == SubsystemId ? Data.Tenants.Where(t => t.Listed).ToList() : new();

    public TenantData FindTenant(int id) => Data.Tenants.FirstOrDefault(t => t.Id == id);

    /// <summary>
    /// Tenant 0 looks the city up by the typed code; any other tenant must carry that code. Null on failure.
    /// </summary>
    public TenantData Activate(int tenantId, int subsystemId, string code)
    {
        code = code?.Trim();
        if (subsystemId != SubsystemId || string.IsNullOrEmpty(code))
        {
            return null;
        }
        return tenantId == 0
            ? Data.Tenants.FirstOrDefault(t => t.Id != 0 && SameCode(t.ActivationCode, code))
            : FindTenant(tenantId) is { } tenant && SameCode(tenant.ActivationCode, code) ? tenant : null;
    }

    private static bool SameCode(string a, string b) => a != null && string.Equals(a, b, StringComparison.OrdinalIgnoreCase);

    /// <summary>
    /// Ray casting: counts the border edges a ray from the point eastwards crosses.
    /// </summary>
    public static bool PointInPolygon(IList<GeoPoint> polygon, double latitude, double longitude)
    {
        var inside = false;
        for (int i = 0, j = polygon.Count - 1; i < polygon.Count; j = i++)
        {
            GeoPoint a = polygon[i], b = polygon[j];
            if ((a.Latitude > latitude) != (b.Latitude > latitude)
                && longitude < (b.Longitude - a.Longitude) * (latitude - a.Latitude) / (b.Latitude - a.Latitude) + a.Longitude)
            {
                inside = !inside;
            }
        }
        return inside;
    }

    public bool IsInsideTenant(int tenantId, double latitude, double longitude)
    {
        var border = FindTenant(tenantId)?.Border;
        return border != null && border.Count >= 3 && PointInPolygon(border, latitude, longitude);
    }
    #endregion

    #region Users
    public UserData FindUser(int id)
    {
        lock (_lock)
        {
            return Data.Users.FirstOrDefault(u => u.Id == id);
        }
    }

    private UserData FindUserByEmail(string email) =>
        Data.Users.FirstOrDefault(u => string.Equals(u.Email, email?.Trim(), StringComparison.OrdinalIgnoreCase));

    /// <summary>
    /// The user on success; otherwise null, and status says why.
    /// </summary>
    public UserData Login(string email, string password, out string status)
    {
        lock (_lock)
        {
            var user = FindUserByEmail(email);
            if (user == null || user.Password != password)
            {
                status = "Neispravna e-mail adresa ili lozinka.";
                return null;
            }
            if (user.Blocked)
            {
                status = "Vaš korisnički račun je blokiran.";
                return null;
            }
            status = "OK";
            return user;
        }
    }

    public Pair<bool, string> Register(UserData user)
    {
        var email = user?.Email?.Trim();
        if (string.IsNullOrEmpty(email) || !email.Contains('@') || string.IsNullOrEmpty(user.Password))
        {
            return new(false, "E-mail adresa i lozinka su obavezni.");
        }
        lock (_lock)
        {
            if (FindUserByEmail(email) != null)
            {
                return new(false, $"Korisnik s e-mail adresom {email} već postoji.");
            }
            Data.Users.Add(new UserData
            {
                Id = ++_lastUserId,
                Email = email,
                Password = user.Password,
                Name = user.Name,
                Surname = user.Surname,
                Mobile = user.Mobile,
                PermissionId = 2,
                Permission = "Građanin"
            });
        }
        return new(true, "Registracija je uspješna. Možete se prijaviti.");
    }

    /// <summary>
    /// Sets a new generated password and mails it (printed to the output).
    /// </summary>
    public Pair<bool, string> ChangePassword(string email)
    {
        string password;
        lock (_lock)
        {
            var user = FindUserByEmail(email);
            if (user == null)
            {
                return new(false, "Korisnik s tom e-mail adresom ne postoji.");
            }
            password = RandomNumberGenerator.GetString("abcdefghijkmnpqrstuvwxyzABCDEFGHJKLMNPQRSTUVWXYZ23456789", 10);
            user.Password = password;
            email = user.Email;
        }
        Print($"EMAIL to {email}: new password {password}");
        return new(true, $"Nova lozinka je poslana na {email}.");
    }

    /// <summary>
    /// The user's permits for the given permission (0 = the user's own); null for an unknown user.
    /// </summary>
    public int[] Permits(int userId, int permissionId)
    {
        var user = FindUser(userId);
        if (user == null)
        {
            return null;
        }
        return permissionId == 0 || permissionId == user.PermissionId ? user.Permits ?? [] : [];
    }

    public string UserName(int id)
    {
        var user = FindUser(id);
        return user == null ? null : $"{user.Name} {user.Surname}".Trim();
    }
    #endregion

    #region Lookups
    public string StatusName(int id) => Data.Statuses.FirstOrDefault(s => s.Id == id)?.Name;

    public GroupData FindGroup(int id) => Data.Groups.FirstOrDefault(g => g.Id == id);

    public ClassificationData FindClassification(int id) =>
        Data.Groups.SelectMany(g => g.Classifications).FirstOrDefault(c => c.Id == id);

    public List<ObjectData> Objects(int tenantId) => Data.Objects.Where(o => o.TenantId == tenantId).ToList();
    #endregion

    #region Cases
    public static bool IsClosed(int statusId) => statusId == (int)CaseStatus.Resolved || statusId == (int)CaseStatus.Refused;

    /// <summary>
    /// Reads a round-trip date as UTC (no zone means UTC); null when absent or unreadable.
    /// </summary>
    public static DateTime? ParseUtc(string text) =>
        DateTimeOffset.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal, out var value)
            ? value.UtcDateTime
            : null;

    public CaseData FindCase(int tenantId, long caseId)
    {
        lock (_lock)
        {
            return Data.Cases.FirstOrDefault(c => c.Id == caseId && c.TenantId == tenantId);
        }
    }

    /// <summary>
    /// Stores a new case; null with the reason in error when the request does not hold up.
    /// </summary>
    public CaseData NewCase(NewCaseBody body, out string error)
    {
        var group = FindGroup(body.GroupId);
        error = FindTenant(body.TenantId) is not { Id: > 0 } ? "Nepoznat grad."
            : FindUser(body.UserId) == null ? "Nepoznat korisnik."
            : group == null ? "Grupa nije navedena."
            : body.ClassificationId is int cid && group.Classifications.All(c => c.Id != cid) ? "Klasifikacija ne pripada grupi."
            : string.IsNullOrWhiteSpace(body.Subject) ? "Naslov prijave nije naveden."
            : null;
        if (error != null)
        {
            return null;
        }
        var place = Data.Objects.FirstOrDefault(o => o.Id == body.ObjectId && o.TenantId == body.TenantId);
        var date = ParseUtc(body.Date) ?? DateTime.UtcNow;
        var created = new CaseData
        {
            TenantId = body.TenantId,
            UserId = body.UserId,
            Date = date,
            Modified = date,
            Subject = body.Subject.Trim(),
            Description = body.Description,
            GroupId = body.GroupId,
            ClassificationId = body.ClassificationId,
            StatusId = StatusName(body.StatusId) != null ? body.StatusId : (int)CaseStatus.New,
            TypeId = body.TypeId,
            SourceId = body.SourceId,
            ObjectId = place?.Id ?? 0,
            Latitude = body.Latitude ?? place?.Latitude,
            Longitude = body.Longitude ?? place?.Longitude,
            Address = body.Adress
        };
        lock (_lock)
        {
            created.Id = ++_lastCaseId;
            Data.Cases.Add(created);
        }
        return created;
    }

    /// <summary>
    /// Forwards an open case to the responsible service.
    /// </summary>
    public bool AssignCase(int tenantId, long caseId)
    {
        lock (_lock)
        {
            var found = FindCase(tenantId, caseId);
            if (found == null || IsClosed(found.StatusId))
            {
                return false;
            }
            found.StatusId = (int)CaseStatus.Forwarded;
            found.Modified = DateTime.UtcNow;
            return true;
        }
    }

    /// <summary>
    /// Resolves or refuses an open case; the user needs the permit to update a case's status.
    /// </summary>
    public Pair<bool, string> CloseCase(int tenantId, long caseId, int userId, bool resolved, string comment, IEnumerable<byte[]> images)
    {
        lock (_lock)
        {
            var found = FindCase(tenantId, caseId);
            var user = FindUser(userId);
            if (found == null)
            {
                return new(false, "Prijava ne postoji.");
            }
            if (user?.Permits?.Contains(UpdateStatusPermit) != true)
            {
                return new(false, "Nemate ovlasti za zatvaranje prijave.");
            }
            if (IsClosed(found.StatusId))
            {
                return new(false, "Prijava je već zatvorena.");
            }
            found.StatusId = (int)(resolved ? CaseStatus.Resolved : CaseStatus.Refused);
            found.Modified = DateTime.UtcNow;
            if (!string.IsNullOrWhiteSpace(comment))
            {
                AddPublicComment(found, userId, found.Modified, comment);
            }
            AttachImages(found, images ?? []);
            return new(true, resolved ? "Prijava je riješena." : "Prijava je odbijena.");
        }
    }

    /// <summary>
    /// The user's cases in the tenant, newest first. Ids 0 mean any; resolved false hides closed
    /// cases; dateTo counts its whole day (Date &lt; dateTo + 1 day).
    /// </summary>
    public List<CaseData> MyCases(CaseBody q)
    {
        DateTime? from = ParseUtc(q.DateFrom), to = ParseUtc(q.DateTo);
        var until = to == null || to.Value > DateTime.MaxValue.AddDays(-1) ? DateTime.MaxValue : to.Value.AddDays(1);
        lock (_lock)
        {
            return Data.Cases
                .Where(c => c.TenantId == q.TenantId && c.UserId == q.UserId
                    && (q.GroupId == 0 || c.GroupId == q.GroupId)
                    && (q.ClassificationId == 0 || c.ClassificationId == q.ClassificationId)
                    && (q.StatusId == 0 || c.StatusId == q.StatusId)
                    && (q.Resolved || !IsClosed(c.StatusId))
                    && (from == null || c.Date >= from) && c.Date < until)
                .OrderByDescending(c => c.Date)
                .ToList();
        }
    }

    public CaseStatusCounts CountByStatus(int tenantId, int userId)
    {
        lock (_lock)
        {
            var statuses = Data.Cases.Where(c => c.TenantId == tenantId && c.UserId == userId).Select(c => (CaseStatus)c.StatusId).ToList();
            return new CaseStatusCounts
            {
                New = statuses.Count(s => s == CaseStatus.New),
                Processed = statuses.Count(s => s == CaseStatus.Processed),
                Forwarded = statuses.Count(s => s == CaseStatus.Forwarded),
                Refused = statuses.Count(s => s == CaseStatus.Refused),
                Resolved = statuses.Count(s => s == CaseStatus.Resolved),
                ReturnedToProcessing = statuses.Count(s => s == CaseStatus.ReturnedToProcessing)
            };
        }
    }
    #endregion

    #region Images, comments, documents
    /// <summary>
    /// Skips null and empty images; call under the lock.
    /// </summary>
    private static void AttachImages(CaseData found, IEnumerable<byte[]> images) =>
        found.Images.AddRange(images.Where(i => i != null && i.Length > 0));

    /// <summary>
    /// A public comment at the case's current status; call under the lock.
    /// </summary>
    private void AddPublicComment(CaseData found, int userId, DateTime date, string text) =>
        found.Comments.Add(new CommentData { Id = ++_lastCommentId, UserId = userId, StatusId = found.StatusId, Date = date, Comment = text, Public = true });

    public bool AddImages(int tenantId, long caseId, IEnumerable<byte[]> images)
    {
        lock (_lock)
        {
            var found = FindCase(tenantId, caseId);
            if (found == null || images == null)
            {
                return false;
            }
            AttachImages(found, images);
            return true;
        }
    }

    /// <summary>
    /// Null for an unknown case.
    /// </summary>
    public List<byte[]> Images(int tenantId, long caseId)
    {
        lock (_lock)
        {
            return FindCase(tenantId, caseId)?.Images.ToList();
        }
    }

    public bool AddComment(int tenantId, long caseId, int userId, string date, string text)
    {
        lock (_lock)
        {
            var found = FindCase(tenantId, caseId);
            if (found == null || string.IsNullOrWhiteSpace(text) || FindUser(userId) == null)
            {
                return false;
            }
            AddPublicComment(found, userId, ParseUtc(date) ?? DateTime.UtcNow, text);
            return true;
        }
    }

    /// <summary>
    /// Oldest first; null for an unknown case.
    /// </summary>
    public List<CommentData> Comments(int tenantId, long caseId)
    {
        lock (_lock)
        {
            return FindCase(tenantId, caseId)?.Comments.OrderBy(c => c.Date).ToList();
        }
    }

    /// <summary>
    /// The tenant's documents for the case (and those for every tenant or case); file true keeps only files.
    /// </summary>
    public List<DocumentData> Documents(int tenantId, long caseId, bool file) =>
        Data.Documents
            .Where(d => (d.TenantId == 0 || d.TenantId == tenantId) && (d.CaseId == 0 || d.CaseId == caseId) && (!file || d.File))
            .ToList();

    public DocumentData FindDocument(int tenantId, long id) =>
        Data.Documents.FirstOrDefault(d => d.Id == id && (d.TenantId == 0 || d.TenantId == tenantId));
    #endregion

    public void LogError(ErrorBody body)
    {
        static string Flat(string s) => s?.Replace("\r", " ").Replace("\n", " ");
        Print($"ERROR LOG: tenant={body.TenantId} clientDevice={body.ClientDevice} user={Flat(body.User)} method={Flat(body.Method)} error={Flat(body.Error)} parameters={Flat(body.Parameters)}");
    }
}
