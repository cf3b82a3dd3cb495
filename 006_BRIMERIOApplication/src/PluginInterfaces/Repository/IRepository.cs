/*
 * Base for the DMS, equipment and LPR repositories, giving each one a way to get the next event
 * id.
 */
namespace BRIMERIO.Application.PluginInterfaces.Repository;

public interface IRepository
{
    int GetNextEventId();
}
