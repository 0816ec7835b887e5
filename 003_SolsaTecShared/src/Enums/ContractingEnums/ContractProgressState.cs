/*
 * Stages run from 1 to 4, so 0 matches no member; aliases reuse stage numbers, e.g. Complete
 * equals Results (4).
 */
namespace SolsaTec.Shared.Enums.ContractingEnums;

public enum ContractProgressState
{
    Received = 1,
    InitialReview,
    CarrierReview,
    Results,
    Result = Results,
    Written = Results,
    Complete = Results,
    PipelineStart = InitialReview,
    EsignManual = CarrierReview
}
