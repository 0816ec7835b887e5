// Stands in for BrokersFinancialApiGateway.DTO.Contracts.WholesalerContactCenter.NotificationType: the kinds of
// contract-requirement notification a user can subscribe to (a smart enum; Value is the key the notifications API uses).
namespace BrokersFinancialApiGateway.DTO.Contracts.WholesalerContactCenter
{
    public sealed class NotificationType
    {
        public static readonly NotificationType WholesalerContractRequirement = new("WholesalerContractRequirement",
            "Wholesaler contract requirements", "A contract requirement needs the wholesaler's attention.");
        public static readonly NotificationType AgentContractRequirement = new("AgentContractRequirement",
            "Agent contract requirements", "A contract requirement needs the agent's attention.");
        public static readonly NotificationType ContractRequirementComment = new("ContractRequirementComment",
            "Contract requirement comments", "Someone commented on a contract requirement.");
        public static readonly NotificationType ContractRequirementReminder = new("ContractRequirementReminder",
            "Contract requirement reminders", "A contract requirement is still open.");

        private NotificationType(string value, string name, string description)
        {
            Value = value;
            Name = name;
            Description = description;
        }

        public string Value { get; }
        public string Name { get; }
        public string Description { get; }

        public static IEnumerable<NotificationType> List() =>
            [WholesalerContractRequirement, AgentContractRequirement, ContractRequirementComment, ContractRequirementReminder];
    }
}
