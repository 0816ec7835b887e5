namespace SolsaTec.Client.Services;

// The category name is the URL segment of the materials API (MaterialService).
public enum MaterialCategory
{
    Compliance,
    Marketing,
    ImportantUpdates,
    SupportCenter,
    Training,
    ContractingTrainingMaterials
}

public enum DocumentType
{
    Document,
    Video,
    ExternalLink
}
