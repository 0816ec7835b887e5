/*
 * Defines five fixed contract statuses, valued 1 to 5, as static instances. The JsonConstructor
 * attribute tells System.Text.Json to build instances through the public constructor when
 * deserializing. Deserialized statuses are therefore new objects, not these static fields.
 */
using System.Text.Json.Serialization;
using SolsaTec.Shared.Models.ContractingModels;

namespace SolsaTec.Shared.Enums.ContractingEnums
{
    /// <summary>The status a contract shows to the signed-in user, derived from its status and requirements.</summary>
    public class DerivedContractStatus : ContractingEnumeration
    {
        public static readonly DerivedContractStatus ActionNeeded = new(1, "Action Needed");
        public static readonly DerivedContractStatus InProgress = new(2, "In Progress");
        public static readonly DerivedContractStatus Active = new(3, "Active");
        public static readonly DerivedContractStatus JustInTime = new(4, "Just In Time");
        public static readonly DerivedContractStatus Inactive = new(5, "Inactive");

        [JsonConstructor]
        public DerivedContractStatus(int value, string name) : base(value, name) { }
    }
}
