// Stand-in for the GradskoOko server: the data it keeps (seed and state) and the request bodies as the app sends them.
namespace GradskoOkoServer;

public record Pair<T1, T2>(T1 Item1, T2 Item2);

public class GeoPoint
{
    public double Latitude { get; set; }
    public double Longitude { get; set; }
}

/// <summary>
/// A city. Listed tenants appear in the tenants list; the others are reached only by a typed code.
/// </summary>
public class TenantData
{
    public int Id { get; set; }
    public string Name { get; set; }
    public string ActivationCode { get; set; }
    public bool Listed { get; set; }
    public string Email { get; set; }
    public double? Latitude { get; set; }
    public double? Longitude { get; set; }
    public string LinkDescription { get; set; }
    public string Link { get; set; }
    public string Subject { get; set; }
    public string Description { get; set; }
    public bool? Locate { get; set; }
    public bool Processing { get; set; }
    public bool Comments { get; set; }
    public List<GeoPoint> Border { get; set; } = new();
}

public class SubsystemData
{
    public int Id { get; set; }
    public int SubsystemId { get; set; }
    public string Subsytem { get; set; }
    public string Name { get; set; }
    public string Color { get; set; }
    public string Email { get; set; }
    public string LandingPage { get; set; }
    public string MyCasesWebPage { get; set; }
    public Pair<string, string> Android { get; set; }
    public Pair<string, string> iOs { get; set; }
    public string Message { get; set; }
}

public class StatusData
{
    public int Id { get; set; }
    public string Name { get; set; }
    public string Comment { get; set; }
}

public class ClassificationData
{
    public int Id { get; set; }
    public string Name { get; set; }
    public string Description { get; set; }
    public bool Automatic { get; set; }
}

public class GroupData
{
    public int Id { get; set; }
    public string Name { get; set; }
    public string Remark { get; set; }
    public List<ClassificationData> Classifications { get; set; } = new();
}

public class ObjectData
{
    public int Id { get; set; }
    public int TenantId { get; set; }
    public double Latitude { get; set; }
    public double Longitude { get; set; }
    public string Name { get; set; }
    public string Description { get; set; }
}

/// <summary>
/// A user as kept; also the shape of the User the app sends (details, registration, password change).
/// </summary>
public class UserData
{
    public int Id { get; set; }
    public string Email { get; set; }
    public string Password { get; set; }
    public string Name { get; set; }
    public string Surname { get; set; }
    public string Mobile { get; set; }
    public int PermissionId { get; set; }
    public string Permission { get; set; }
    public int[] Permits { get; set; } = [];
    public string Remark { get; set; }
    public bool Blocked { get; set; }
}

/// <summary>
/// TenantId 0 and CaseId 0 mean every tenant and every case.
/// </summary>
public class DocumentData
{
    public long Id { get; set; }
    public int TenantId { get; set; }
    public long CaseId { get; set; }
    public string Name { get; set; }
    public bool File { get; set; }
    public string Content { get; set; }
}

/// <summary>
/// Spelled as the app spells it (HousNo, Localitiy).
/// </summary>
public class AddressData
{
    public string Street { get; set; }
    public string HousNo { get; set; }
    public string ZipCode { get; set; }
    public string Localitiy { get; set; }
}

public class CommentData
{
    public int Id { get; set; }
    public int UserId { get; set; }
    public int StatusId { get; set; }
    public DateTime Date { get; set; }
    public string Comment { get; set; }
    public bool Public { get; set; }
}

public class CaseData
{
    public long Id { get; set; }
    public int TenantId { get; set; }
    public int UserId { get; set; }
    public DateTime Date { get; set; }
    public DateTime Modified { get; set; }
    public string Subject { get; set; }
    public string Description { get; set; }
    public int GroupId { get; set; }
    public int? ClassificationId { get; set; }
    public int StatusId { get; set; }
    public int TypeId { get; set; }
    public int SourceId { get; set; }
    public int ObjectId { get; set; }
    public double? Latitude { get; set; }
    public double? Longitude { get; set; }
    public AddressData Address { get; set; }
    public List<byte[]> Images { get; set; } = new();
    public List<CommentData> Comments { get; set; } = new();
}

public class Seed
{
    public SubsystemData Subsystem { get; set; }
    public List<TenantData> Tenants { get; set; } = new();
    public List<StatusData> Statuses { get; set; } = new();
    public List<GroupData> Groups { get; set; } = new();
    public List<ObjectData> Objects { get; set; } = new();
    public List<UserData> Users { get; set; } = new();
    public List<DocumentData> Documents { get; set; } = new();
    public List<CaseData> Cases { get; set; } = new();
}

/// <summary>
/// Counts of a user's cases by status, named as the app's UserCaseStatus.
/// </summary>
public class CaseStatusCounts
{
    public int New { get; set; }
    public int Processed { get; set; }
    public int Forwarded { get; set; }
    public int Refused { get; set; }
    public int Resolved { get; set; }
    public int ReturnedToProcessing { get; set; }
}

public enum CaseStatus
{
    New = 1,
    Processed = 2,
    Forwarded = 3,
    Refused = 4,
    Resolved = 5,
    ReturnedToProcessing = 6
}

// Request bodies, named as the app names them (read case-insensitively).

public class TenantBody
{
    public int TenantId { get; set; }
    public int SubsystemId { get; set; }
    public string Activation { get; set; }
}

public class PointBody
{
    public int TenantId { get; set; }
    public GeoPoint Geolocation { get; set; }
}

public class LoginBody
{
    public int TenantId { get; set; }
    public string Email { get; set; }
    public string Password { get; set; }
}

public class UserBody
{
    public int TenantId { get; set; }
    public UserData User { get; set; }
}

public class PermitBody
{
    public int TenantId { get; set; }
    public int UserId { get; set; }
    public int PermissionId { get; set; }
}

/// <summary>
/// The flat case bodies: my-cases, user-cases-status, case-details, assign, close (with image),
/// classification, comment, image and document lists, insert-image.
/// </summary>
public class CaseBody
{
    public int TenantId { get; set; }
    public long CaseId { get; set; }
    public int UserId { get; set; }
    public int GroupId { get; set; }
    public int ClassificationId { get; set; }
    public int StatusId { get; set; }
    public bool Resolved { get; set; }
    public string DateFrom { get; set; }
    public string DateTo { get; set; }
    public bool File { get; set; }
    public string Comment { get; set; }
    public List<byte[]> Images { get; set; }
}

public class NewCaseBody
{
    public int TenantId { get; set; }
    public string Date { get; set; }
    public int UserId { get; set; }
    public int? ClassificationId { get; set; }
    public int SourceId { get; set; }
    public int GroupId { get; set; }
    public int StatusId { get; set; }
    public int TypeId { get; set; }
    public int ObjectId { get; set; }
    public string Description { get; set; }
    public string Subject { get; set; }
    public double? Latitude { get; set; }
    public double? Longitude { get; set; }
    public AddressData Adress { get; set; }
}

public class CommentBody
{
    public int UserId { get; set; }
    public string Date { get; set; }
    public string Comment { get; set; }
}

public class SaveCommentBody
{
    public int TenantId { get; set; }
    public long CaseId { get; set; }
    public CommentBody Comment { get; set; }
}

public class IdBody
{
    public long Id { get; set; }
}

/// <summary>
/// view-document: the document id travels under "image".
/// </summary>
public class DocumentBody
{
    public int TenantId { get; set; }
    public IdBody Image { get; set; }
}

public class ErrorBody
{
    public int TenantId { get; set; }
    public string Error { get; set; }
    public string Parameters { get; set; }
    public string User { get; set; }
    public string Method { get; set; }
    public int ClientDevice { get; set; }
}
