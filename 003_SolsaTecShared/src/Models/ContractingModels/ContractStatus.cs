using SolsaTec.Shared.Enums.ContractingEnums;

namespace SolsaTec.Shared.Models.ContractingModels
{
    /// <summary>
    /// One contract of an agent or agency with a carrier, as the contract status API lists it. A record, so an empty
    /// answer equals <c>new ContractStatus()</c>.
    /// </summary>
    public record ContractStatus
    {
        private static readonly int[] InProgressStatuses =
        {
            ContractStatusType.Review.Value, ContractStatusType.NIGO.Value, ContractStatusType.CarrierNIGO.Value,
            ContractStatusType.AwaitingStatus.Value, ContractStatusType.Received.Value, ContractStatusType.QAReview.Value
        };

        private UserRoleLevel _roleLevel;

        public Guid ContractId { get; set; }
        public Guid ContractDetailId { get; set; }
        public Guid? AgentId { get; set; }
        public string AgentName { get; set; }
        public string Npn { get; set; }
        public string AgentNumber { get; set; }
        public int? CarrierId { get; set; }
        public string CarrierName { get; set; }
        public string CarrierLogoUri { get; set; }
        public string LineOfBusiness { get; set; }
        public string Level { get; set; }
        public string ImmediateUpline { get; set; }
        public string ContractType { get; set; }
        public ContractedAs ContractedAs { get; set; }
        public string ContractedAsName { get; set; }
        public ContractStatusType CurrentStatus { get; set; }
        public DerivedContractStatus DerivedContractStatus { get; set; }
        public DateTime StatusDate { get; set; }
        public DateTime? EffectiveDate { get; set; }
        public DateTime? TerminatedDate { get; set; }
        public DateTime? LastModifiedDate { get; set; }
        public List<ContractRequirement> ContractRequirements { get; set; }
        public List<ContractProgressDetails> ProgressHistory { get; set; }

        /// <summary>
        /// Derives what the user at this role level sees: each requirement's status, then the contract's. A contract in
        /// review needs action when one of its requirements does.
        /// </summary>
        public void SetDerivedStatuses(UserRoleLevel roleLevel)
        {
            _roleLevel = roleLevel;
            ContractRequirements?.ForEach(r => r.DerivedRequirementStatus = r.DeriveStatus(roleLevel));

            var status = CurrentStatus?.Value;
            DerivedContractStatus =
                status == ContractStatusType.Active.Value ? DerivedContractStatus.Active :
                status == ContractStatusType.JustInTime.Value ? DerivedContractStatus.JustInTime :
                status.HasValue && InProgressStatuses.Contains(status.Value)
                    ? ContractRequirements?.Any(r => r.DerivedRequirementStatus == DerivedRequirementStatus.ActionNeeded) == true
                        ? DerivedContractStatus.ActionNeeded
                        : DerivedContractStatus.InProgress
                    : DerivedContractStatus.Inactive;
        }

        /// <summary>Derives again, at the last role level, after a requirement changed.</summary>
        public void ReDeriveStatuses() => SetDerivedStatuses(_roleLevel);
    }

    public class ContractRequirement
    {
        public Guid RequirementId { get; set; }
        public string Item { get; set; }
        /// <summary>Instructions, as HTML.</summary>
        public string Detail { get; set; }
        public string DetailPlainText => MarkupHelper.PlainText(Detail);
        public string DetailLinkNewTab => MarkupHelper.LinksToNewTabs(Detail).Value;
        public RequirementAction Action { get; set; }
        /// <summary>The blank form of the requirement, when it has one.</summary>
        public Guid? FileId { get; set; }
        public Guid? DocumentId { get; set; }
        public ResponsibleParty ResponsibleParty { get; set; }
        public CRMRequirementStatus CRMRequirementStatus { get; set; }
        public DerivedRequirementStatus? DerivedRequirementStatus { get; set; }
        public DateTime? LastModified { get; set; }
        public List<ContractRequirementComment> Comments { get; set; } = new();
        public DateTime? LastCommentTimeStamp => Comments?.Count > 0 ? Comments.Max(c => c.TimeStamp) : null;

        /// <summary>
        /// Complete once the CRM closed it; action needed while it waits on the agent or agency and the user has a
        /// role that acts for them; otherwise in progress (with contracting or the carrier).
        /// </summary>
        internal DerivedRequirementStatus DeriveStatus(UserRoleLevel roleLevel)
        {
            if (CRMRequirementStatus?.Value == CRMRequirementStatus.Complete.Value) return Enums.ContractingEnums.DerivedRequirementStatus.Complete;
            var withField = CRMRequirementStatus?.Value == CRMRequirementStatus.WithResponsibleParty.Value
                            && (ResponsibleParty?.Value == ResponsibleParty.Agent.Value || ResponsibleParty?.Value == ResponsibleParty.Agency.Value);
            return withField && roleLevel != UserRoleLevel.Undefined
                ? Enums.ContractingEnums.DerivedRequirementStatus.ActionNeeded
                : Enums.ContractingEnums.DerivedRequirementStatus.InProgress;
        }
    }

    public class ContractRequirementComment
    {
        public Guid CommentId { get; set; }
        public Guid RequirementId { get; set; }
        public string Comment { get; set; }
        public DateTime TimeStamp { get; set; }
        public CommentDirection Direction { get; set; }
        public string ContactName { get; set; }
    }

    public class ContractProgressDetails
    {
        public ContractProgressState ProgressState { get; set; }
        public bool ActiveStatus { get; set; }
        public string Description { get; set; }
        /// <summary>Requirements that need action at this step.</summary>
        public int ProgressErrors { get; set; }
    }

    public class ContractCommissionLevel
    {
        public Guid CommissionLevelId { get; set; }
        public string CommissionLevel { get; set; }
        public int LevelDepth { get; set; }
    }

    /// <summary>Changes made on the portal that the contract system has not taken in yet.</summary>
    public class ContractCache
    {
        public DateTime LastModifiedDate { get; set; }
        public Dictionary<Guid, ContractCacheRequirement> Requirements { get; set; } = new();
    }

    public class ContractCacheRequirement
    {
        public ResponsibleParty ResponsibleParty { get; set; }
        public CRMRequirementStatus Status { get; set; }
        public Dictionary<Guid, ContractRequirementComment> Comments { get; set; } = new();
    }

    public class GetCachedImageNotReadyResult
    {
        public bool FileNotReady { get; set; }
    }
}
