using BRIMERIO.Application.PluginInterfaces.Repository;
using BRIMERIO.Core.Domain;

namespace BRIMERIO.Application.UseCase;

/// <summary>
/// Deletes the orders of one store that were last modified before a cutoff.
/// </summary>
internal static class OrderCleanup
{
    public static async Task<int> DeleteOlderThan(IGenericRepository<OrderModel> repository, DateTime cutoff)
    {
        var deleted = 0;
        foreach (var order in (await repository.GetAsync()).Where(x => x.LastModified < cutoff).ToList())
        {
            if (!(await repository.DeleteByIdAsync(order.Id)).IsError)
            {
                deleted++;
            }
        }

        return deleted;
    }
}
