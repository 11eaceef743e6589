namespace TorviTix.GradskoOko.Mobile.Core.Models.Enum
{
    /// <summary>
    /// Status ids as the server numbers them; a new case goes out with New (1).
    /// </summary>
    public enum CaseStatus
    {
        New = 1,
        Processed = 2,
        Forwarded = 3,
        Refused = 4,
        Resolved = 5,
        ReturnedToProcessing = 6
    }

    public enum Permission
    {
        AccessGranted,
        AccessDenied,
        AccessDisabled,
        AccessErrored
    }

    public enum MediaOption
    {
        Camera,
        Gallery
    }

    public enum LocationOption
    {
        LocateMe,
        LocationFromAddress,
        Map
    }

    public enum CommentSenderType
    {
        Received,
        Sent
    }

    public enum Subsystem
    {
        GradskoOko = 1,
        NorteNex = 2,
        PlavoOko = 3
    }
}
