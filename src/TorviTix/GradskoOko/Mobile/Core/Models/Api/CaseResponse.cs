/*
 * Declares the JSON shapes exchanged with the server for cases: the group, classification and
 * object lists; comments; case details; per-status counts; documents; and the requests that create
 * and close a case. Newtonsoft maps properties to JSON fields by name, so renaming a property
 * changes what is sent or read. Both request types derive from Tenant and serialize its public
 * members into the same JSON object.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace TorviTix.GradskoOko.Mobile.Core.Models.Api {
    public class GroupResponse {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Remark { get; set; }
    }

    public class ClassificationResponse {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        /// <summary>
        /// A flag the server sends with each classification.
        /// </summary>
        public bool Automatic { get; set; }
    }

    /// <summary>
    /// A tenant object with a map position, chosen in a report by ObjectId.
    /// </summary>
    public class GradskoOkoObject {
        public int Id { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
    }

    public class CommentResponse {
        public int Id { get; set; }
        public int UserId { get; set; }
        public string User { get; set; }
        public int StatusId { get; set; }
        public string Status { get; set; }
        public DateTime Date { get; set; }
        public string Comment { get; set; }
        /// <summary>
        /// Public, Received, Read and Deleted are separate flags the server sends with each
        /// comment.
        /// </summary>
        public bool Public { get; set; }
        public bool Received { get; set; }
        public bool Read { get; set; }
        public bool Deleted { get; set; }
    }

    /// <summary>
    /// Group, Status and User come as id and name pairs; Classification may be null.
    /// </summary>
    public class CaseDetailResponse {
        public int Id { get; set; }
        /// <summary>
        /// Date and Modified are kept as the server's strings and are not parsed here.
        /// </summary>
        public string Date { get; set; }
        public string Modified { get; set; }
        public string Subject { get; set; }
        public PairIntString Group { get; set; }
        public PairIntString Classification { get; set; }
        public PairIntString Status { get; set; }
        public PairIntString User { get; set; }
        public string Description { get; set; }
        public Address Address { get; set; }
    }

    /// <summary>
    /// Counts of the user's cases by status.
    /// </summary>
    public class UserCaseStatus {
        /// <summary>
        /// One count per CaseStatus value, named as that enum's members.
        /// </summary>
        public int New { get; set; }
        public int Processed { get; set; }
        public int Forwarded { get; set; }
        public int Refused { get; set; }
        public int Resolved { get; set; }
        public int ReturnedToProcessing { get; set; }
    }

    public class DocumentResponse {
        /// <summary>
        /// Document ids are long, unlike the int ids of groups and classifications.
        /// </summary>
        public long Id { get; set; }
        public string Name { get; set; }
    }

    /// <summary>
    /// Adress is spelled as the server reads it.
    /// </summary>
    public class NewCaseRequestDTO : Tenant {
        public string Date { get; set; }
        public int UserId { get; set; }
        /// <summary>
        /// Nullable so that a case can be sent without a classification.
        /// </summary>
        public int? ClassificationId { get; set; }
        public int SourceId { get; set; }
        public int GroupId { get; set; }
        /// <summary>
        /// A new case is sent with CaseStatus.New, which is 1.
        /// </summary>
        public int StatusId { get; set; }
        public int TypeId { get; set; }
        public int ObjectId { get; set; }
        public string Description { get; set; }
        public string Subject { get; set; }
        /// <summary>
        /// Latitude and Longitude are nullable so that a case can be sent without coordinates.
        /// </summary>
        public double? Latitude { get; set; }
        public double? Longitude { get; set; }
        public Address Adress { get; set; }
    }

    /// <summary>
    /// Photos are local file paths and are not sent; Images carries their bytes (base64 in JSON).
    /// </summary>
    public class CloseCaseRequestDTO : Tenant {
        public int CaseId { get; set; }
        public int UserId { get; set; }
        public string Comment { get; set; }
        public bool Resolved { get; set; }
        [JsonIgnore]
        public IList<string> Photos { get; set; }
        public List<byte[]> Images { get; set; }
    }
}
