/*
 * Requirement statuses; only the first three have Description labels, so SuccessfulUpload (3) and
 * UnknownStatus (4) have none.
 */
using System.ComponentModel;

namespace SolsaTec.Shared.Enums.ContractingEnums;

public enum DerivedRequirementStatus
{
    [Description("Action Needed")]
    ActionNeeded,

    [Description("In Progress")]
    InProgress,

    [Description("Complete")]
    Complete,

    SuccessfulUpload,

    UnknownStatus,
}
