/*
 * Flattens an API case detail into display fields for a case screen. ToUiModel copies ids and
 * text, takes the text half of the group, classification, status and user pairs, casts the status
 * number to CaseStatus, and builds a ready-made address line. GetColor looks up a status color in
 * the running application's resources. Dates stay strings and are parsed each time they are used.
 */
using System;
using TorviTix.GradskoOko.Mobile.Core.Models.Api;
using TorviTix.GradskoOko.Mobile.Core.Models.Enum;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace TorviTix.GradskoOko.Mobile.Core.Models.UI {
    public class CaseDetailsResponse {
        public int Id { get; set; }
        public string Date { get; set; }
        public string Modified { get; set; }
        public string Subject { get; set; }
        /// <summary>
        /// Parses Date on every read, so a Date that DateTime.Parse cannot read throws here; the
        /// result is the date as dd.MM.yyyy, the status text, a line break, then group and
        /// classification.
        /// </summary>
        public string DescriptionHeader => $"{DateTime.Parse(Date):dd.MM.yyyy}, {StatusTranslation}\n{Group}: {Classification}";
        public string Group { get; set; }
        public string Classification { get; set; }
        public CaseStatus Status { get; set; }
        public string StatusTranslation { get; set; }
        public Address Address { get; set; }
        public string AddressString { get; set; }
        public Color StatusColor { get; set; }
        public string User { get; set; }

        public static CaseDetailsResponse ToUiModel(CaseDetailResponse caseDetail) {
            return new CaseDetailsResponse {
                Id = caseDetail.Id,
                Date = caseDetail.Date,
                Modified = caseDetail.Modified,
                Subject = caseDetail.Subject,
                Group = caseDetail.Group.Item2,
                Classification = caseDetail.Classification?.Item2,
                Status = (CaseStatus)caseDetail.Status.Item1,
                Description = caseDetail.Description,
                StatusTranslation = caseDetail.Status.Item2,
                Address = caseDetail.Address,
                AddressString = $"{caseDetail.Address.Street} {caseDetail.Address.HousNo}, {caseDetail.Address.Localitiy}, {DateTime.Parse(caseDetail.Date):dd.MM.yyyy}",
                StatusColor = GetColor((CaseStatus)caseDetail.Status.Item1),
                User = caseDetail.User.Item2
            };
        }

        public string Description { get; set; }

        private static Color GetColor(CaseStatus status) {
            // ReturnedToProcessing and every status not listed, New among them, fall back to the
            // StatusNew resource key.
            Application.Current.Resources.TryGetValue(status switch {
                CaseStatus.ReturnedToProcessing => "StatusNew",
                CaseStatus.Processed => "StatusProcessing",
                CaseStatus.Forwarded => "StatusForward",
                CaseStatus.Refused => "StatusDeclined",
                CaseStatus.Resolved => "StatusSolved",
                _ => "StatusNew",
            }, out var color);
            // If the key is not found, color is null and unboxing it to Color throws, so every key
            // above must exist in the application resources.
            return (Color)color;
        }
    }
}
