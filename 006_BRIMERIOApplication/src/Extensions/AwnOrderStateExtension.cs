using AxoNet.AwnCore;
using BRIMERIO.Core.Enums;

namespace BRIMERIO.Application.Extensions;

/// <summary>
/// Maps the network's order states to the system's own order states. This is the reverse of
/// ToAwnOrderState; the network states that share a meaning with a system state map onto it
/// (Activated is Active, Terminated is Finished).
/// </summary>
public static class AwnOrderStateExtension
{
    public static OrderState ToOrderState(this AwnOrderState state)
    {
        // Any other network state, including Undefined, becomes Inactive.
        return state switch
        {
            AwnOrderState.Accepted => OrderState.Accepted,
            AwnOrderState.Cancelled => OrderState.Cancelled,
            AwnOrderState.Completed => OrderState.Completed,
            AwnOrderState.Deleted => OrderState.Deleted,
            AwnOrderState.Initiated => OrderState.Initiated,
            AwnOrderState.NotProcessed => OrderState.NotProcessed,
            AwnOrderState.Active or AwnOrderState.Activated => OrderState.Active,
            AwnOrderState.Error => OrderState.Error,
            AwnOrderState.Terminated => OrderState.Finished,

            _ => OrderState.Inactive
        };
    }
}
