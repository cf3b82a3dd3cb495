/*
 * Converts an OrderState into AxoNet's AwnOrderState, pairing Accepted, Cancelled, Completed,
 * Deleted, Initiated and NotProcessed by name.
 */
using AxoNet.AwnCore;
using BRIMERIO.Core.Enums;

namespace BRIMERIO.Application.Extensions;

public static class OrderStateExtension
{
    public static AwnOrderState ToAwnOrderState(this OrderState state)
    {
        // Any other OrderState, including an integer cast outside the enum's members, lands on
        // AwnOrderState.Undefined.
        return state switch
        {
            OrderState.Accepted => AwnOrderState.Accepted,
            OrderState.Cancelled => AwnOrderState.Cancelled,
            OrderState.Completed => AwnOrderState.Completed,
            OrderState.Deleted => AwnOrderState.Deleted,
            OrderState.Initiated => AwnOrderState.Initiated,
            OrderState.NotProcessed => AwnOrderState.NotProcessed,
            
            _ => AwnOrderState.Undefined
        };   
    }
}
