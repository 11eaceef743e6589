namespace TorviTix.GradskoOko.Mobile.Core.Models
{
    /// <summary>
    /// The selections of a report's details step.
    /// </summary>
    public interface IReportDetails
    {
        int SelectedGroupId { get; set; }
        int SelectedClassificationId { get; set; }
        int SelectedObjectId { get; set; }
    }
}
