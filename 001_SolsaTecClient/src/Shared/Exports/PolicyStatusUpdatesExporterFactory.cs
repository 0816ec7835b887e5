/*
 * Picks the status-update exporter for a line of business by resolving the annuity or life
 * implementation from the dependency injection container. GetRequiredService throws if that type
 * is not registered. Any other LineOfBusinessType throws NotImplementedException naming the value.
 */
using SolsaTec.Shared;
using Microsoft.Extensions.DependencyInjection;
using System;

namespace SolsaTec.Client.Shared.Exports
{
    public class PolicyStatusUpdatesExporterFactory
    {
        private readonly IServiceProvider _serviceProvider;

        public PolicyStatusUpdatesExporterFactory(IServiceProvider serviceProvider)
        {
            _serviceProvider = serviceProvider;
        }

        public IStatusUpdatesExport GetExporter(LineOfBusinessType caseType)
        {
            IStatusUpdatesExport exporter = caseType switch
            {
                LineOfBusinessType.Annuity => _serviceProvider.GetRequiredService<AnnuityStatusUpdatesExport>(),
                LineOfBusinessType.Life => _serviceProvider.GetRequiredService<LifeStatusUpdatesExport>(),
                _ => throw new NotImplementedException($"No Exporter configured for CaseType, {caseType}")
            };

            return exporter;
        }
    }
}
