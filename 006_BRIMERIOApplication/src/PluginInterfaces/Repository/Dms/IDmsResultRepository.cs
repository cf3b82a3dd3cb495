/*
 * Stores unassigned results using only the generic operations.
 */
using BRIMERIO.Core.Domain;

namespace BRIMERIO.Application.PluginInterfaces.Repository.Dms;

public interface IDmsResultRepository : IGenericRepository<UnassignedResultsModel>
{
}
