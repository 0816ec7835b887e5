/*
 * Contract data uses these smart enumerations: each subclass exposes fixed static instances
 * pairing an integer with display text, and its JsonConstructor lets System.Text.Json build fresh
 * instances from API payloads. A deserialized instance is a different object from the matching
 * static one, so comparison goes through the Equals override. ContractStatus and
 * ContractRequirement in this document compare the Value integers instead.
 */
using System.Text.Json.Serialization;

namespace SolsaTec.Shared.Models.ContractingModels
{
    /// <summary>
    /// Base of the contracting smart enums: a value and its name, equal by value, read from JSON as {"value","name"}.
    /// </summary>
    public abstract class ContractingEnumeration
    {
        protected ContractingEnumeration(int value, string name)
        {
            Value = value;
            Name = name;
        }

        public int Value { get; }
        public string Name { get; }

        public override string ToString() => Name;

        /// <summary>
        /// The exact runtime type must match, so ContractedAs.Agent and ResponsibleParty.Agent,
        /// both value 1, are not equal.
        /// </summary>
        public override bool Equals(object obj) => obj is ContractingEnumeration other && other.GetType() == GetType() && other.Value == Value;

        /// <summary>
        /// Equal instances share a Value, so hashing on it alone stays consistent with Equals.
        /// </summary>
        public override int GetHashCode() => Value;

        /// <summary>
        /// This Equals is the static object.Equals: two nulls compare equal, and a null against an
        /// instance compares unequal. Otherwise the override decides.
        /// </summary>
        public static bool operator ==(ContractingEnumeration left, ContractingEnumeration right) => Equals(left, right);

        public static bool operator !=(ContractingEnumeration left, ContractingEnumeration right) => !Equals(left, right);
    }

    /// <summary>
    /// SetDerivedStatuses groups these values: 1 to 6 give InProgress or ActionNeeded, 7 gives
    /// Active and 8 gives JustInTime. Values 9 to 14, or a null status, give Inactive.
    /// </summary>
    public class ContractStatusType : ContractingEnumeration
    {
        public static readonly ContractStatusType Review = new(1, "Review");
        public static readonly ContractStatusType NIGO = new(2, "NIGO");
        public static readonly ContractStatusType CarrierNIGO = new(3, "Carrier NIGO");
        public static readonly ContractStatusType AwaitingStatus = new(4, "Awaiting Status");
        public static readonly ContractStatusType Received = new(5, "Received");
        public static readonly ContractStatusType QAReview = new(6, "QA Review");
        public static readonly ContractStatusType Active = new(7, "Active");
        public static readonly ContractStatusType JustInTime = new(8, "Just In Time");
        public static readonly ContractStatusType Withdrawn = new(9, "Withdrawn");
        public static readonly ContractStatusType Terminated = new(10, "Terminated");
        public static readonly ContractStatusType Inactive = new(11, "Inactive");
        public static readonly ContractStatusType Transferred = new(12, "Transferred");
        public static readonly ContractStatusType Declined = new(13, "Declined");
        public static readonly ContractStatusType Released = new(14, "Released");

        /// <summary>
        /// An unlisted value such as 99 still deserializes, and SetDerivedStatuses then treats it
        /// as Inactive.
        /// </summary>
        [JsonConstructor]
        public ContractStatusType(int value, string name) : base(value, name) { }
    }

    public class ContractedAs : ContractingEnumeration
    {
        public static readonly ContractedAs Agent = new(1, "Agent");
        public static readonly ContractedAs Agency = new(2, "Agency");

        [JsonConstructor]
        public ContractedAs(int value, string name) : base(value, name) { }
    }

    public class RequirementAction : ContractingEnumeration
    {
        public static readonly RequirementAction SelectLevel = new(1, "Select a Level");
        public static readonly RequirementAction EnterUpline = new(2, "Enter an Upline");
        public static readonly RequirementAction SureLC = new(3, "Access SureLC");
        public static readonly RequirementAction FileUpload = new(4, "Upload");

        [JsonConstructor]
        public RequirementAction(int value, string name) : base(value, name) { }
    }

    /// <summary>Where a requirement stands in the CRM.</summary>
    public class CRMRequirementStatus : ContractingEnumeration
    {
        /// <summary>
        /// DeriveStatus maps Complete to Complete. It maps WithResponsibleParty to ActionNeeded
        /// only for an Agent or Agency party under a defined role level, and everything else,
        /// ReadyForReview included, to InProgress.
        /// </summary>
        public static readonly CRMRequirementStatus WithResponsibleParty = new(1, "With Responsible Party");
        public static readonly CRMRequirementStatus ReadyForReview = new(2, "Ready For Review");
        public static readonly CRMRequirementStatus Complete = new(3, "Complete");

        [JsonConstructor]
        public CRMRequirementStatus(int value, string name) : base(value, name) { }
    }

    /// <summary>Who has to act on a requirement: the agent or agency (the portal's users), contracting or the carrier.</summary>
    public class ResponsibleParty : ContractingEnumeration
    {
        /// <summary>
        /// Only Agent and Agency can make a requirement ActionNeeded; Contracting and Carrier leave
        /// it InProgress.
        /// </summary>
        public static readonly ResponsibleParty Agent = new(1, "Agent");
        public static readonly ResponsibleParty Agency = new(2, "Agency");
        public static readonly ResponsibleParty Contracting = new(3, "Contracting");
        public static readonly ResponsibleParty Carrier = new(4, "Carrier");

        [JsonConstructor]
        public ResponsibleParty(int value, string name) : base(value, name) { }
    }
}
