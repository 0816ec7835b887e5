// Stands in for the BICRMService.DTO package: the CRM contact record and the case type of contract requirements.
namespace BICRMService.DTO
{
    public class CRMContactOdataValueDTO
    {
        public string emailaddress1 { get; set; }
        public string bi_DigitalPlatformUsername { get; set; }
    }
}

namespace BICRMService.DTO.Cases_Requirements
{
    public enum CaseType
    {
        Annuity,
        Life,
        Insurance,
        ANN,
        LIF
    }
}
