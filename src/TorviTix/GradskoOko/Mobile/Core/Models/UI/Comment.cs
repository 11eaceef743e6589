/*
 * UI copy of a case comment, mapped field by field to and from CommentResponse, where the API's
 * Comment text corresponds to Content here.
 */
using System;
using TorviTix.GradskoOko.Mobile.Core.Models.Api;
using TorviTix.GradskoOko.Mobile.Core.Models.Enum;

namespace TorviTix.GradskoOko.Mobile.Core.Models.UI {
    public class Comment {
        public int Id { get; set; }
        public int UserId { get; set; }
        public string User { get; set; }
        public int StatusId { get; set; }
        public string Status { get; set; }
        public DateTime Date { get; set; }
        public string Content { get; set; }
        public bool Public { get; set; }
        public bool Received { get; set; }
        public bool Read { get; set; }
        public bool Deleted { get; set; }
        /// <summary>
        /// Neither mapping touches SenderType, so ToUIModel leaves it at the enum default and
        /// ToApiModel does not send it.
        /// </summary>
        public CommentSenderType SenderType { get; set; }

        /// <summary>
        /// Content goes into the API Comment property; every other field is copied to the property
        /// of the same name.
        /// </summary>
        public CommentResponse ToApiModel() {
            return new CommentResponse {
                Id = Id,
                UserId = UserId,
                User = User,
                StatusId = StatusId,
                Status = Status,
                Date = Date,
                Comment = Content,
                Public = Public,
                Received = Received,
                Read = Read,
                Deleted = Deleted
            };
        }

        /// <summary>
        /// Mirrors ToApiModel: the API Comment text becomes Content.
        /// </summary>
        public static Comment ToUIModel(CommentResponse comment) {
            return new Comment {
                Id = comment.Id,
                UserId = comment.UserId,
                User = comment.User,
                StatusId = comment.StatusId,
                Status = comment.Status,
                Date = comment.Date,
                Content = comment.Comment,
                Public = comment.Public,
                Received = comment.Received,
                Read = comment.Read,
                Deleted = comment.Deleted
            };
        }
    }
}
