namespace TorviTix.GradskoOko.Mobile.Core.Models.Api {
    /// <summary>
    /// Sent as the case source and with logged errors.
    /// </summary>
    public enum ClientDevice {
        Android = 1,
        iOS = 2
    }
}
