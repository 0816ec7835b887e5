/*
 * Lists contract kinds, numbered implicitly from 0 (Agent) to 6 (SubagentAgent).
 */
namespace SolsaTec.Shared
{
    public enum ContractType
    {
        Agent,
        Agency,
        Wholesaler,
        Appointment,
        NewAppointment,
        CarrierAgent,
        SubagentAgent
    }
}
