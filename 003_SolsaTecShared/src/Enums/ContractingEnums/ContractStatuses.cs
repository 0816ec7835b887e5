/*
 * Contract status values whose Description attributes hold readable labels, e.g. "Action Needed".
 */
using System.ComponentModel;

namespace SolsaTec.Shared.Enums.ContractingEnums;

public enum ContractStatuses
{
    [Description("Action Needed")]
    ActionNeeded,

    [Description("No Action Needed")]
    NoActionNeeded,

    [Description("In Review")]
    InReview
}
