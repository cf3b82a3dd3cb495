/*
 * Builds settings for three asynchronous messaging services (notifications, orders and results)
 * and exposes them through read-only properties. Address, identity, location, license and info
 * values all come from Specification.InsertTokenizer called with a numeric argument. Debug,
 * broadcasts, delivery qualities and priority are fixed in code. The license is kept
 * Base64-encoded and is decoded into a UTF-8 string each time a service is built.
 */
using System;
using System.Text;
using AxoNet.AwnCore;
using AxoNet.AwnCore.Interfaces;
using BRIMERIO.Application.PluginInterfaces.Features.WelteLin;
using BRIMERIO.Internal;

namespace BRIMERIO.Plugins.EvbeRio;

public class DmsServiceFactory: IServiceFactory
{
    private readonly IAwnAsyncService _notificationService;
    private readonly IAwnAsyncService _orderService;
    private readonly IAwnAsyncService _resultService;

    public IAwnAsyncService NotificationService => _notificationService;

    public IAwnAsyncService OrderService => _orderService;

    public IAwnAsyncService ResultService => _resultService;

    /// <summary>
    /// Inbound delivery is at least once and outbound at most once. Priority 9 is the largest value
    /// of the three services.
    /// </summary>
    private IAwnAsyncService CreateNotificationService() => new AwnAsyncService
    {
        Address       = Specification.InsertTokenizer(0),
        Debug         = false,
        UseBroadcasts = false,
        DId           = Specification.InsertTokenizer(22),
        DLoc          = Specification.InsertTokenizer(46),
        DIQuality     = AwnDIQuality.AtLeastOnce,
        DOQuality     = AwnDOQuality.AtMostOnce,
        Priority      = 9,
        License       = Encoding.UTF8.GetString(Convert.FromBase64String(Specification.InsertTokenizer(70))),
        Info          = Specification.InsertTokenizer(130)
    };

    /// <summary>
    /// Uses exactly-once delivery in both directions and Priority 0. It shares its DLoc argument
    /// (46) with the notification service but has its own identity.
    /// </summary>
    private IAwnAsyncService CreateOrderService() => new AwnAsyncService
    {
        Address       = Specification.InsertTokenizer(0),
        Debug         = false,
        UseBroadcasts = false,
        DId           = Specification.InsertTokenizer(230),
        DLoc          = Specification.InsertTokenizer(46),
        DIQuality     = AwnDIQuality.ExactlyOnce,
        DOQuality     = AwnDOQuality.ExactlyOnce,
        Priority      = 0,
        License       = Encoding.UTF8.GetString(Convert.FromBase64String(Specification.InsertTokenizer(70))),
        Info          = Specification.InsertTokenizer(130)
    };

    /// <summary>
    /// Has the same delivery qualities as notifications, but its own identity and location
    /// arguments, and Priority 5.
    /// </summary>
    private IAwnAsyncService CreateResultService(string name = null, string address = null) => new AwnAsyncService
    {
        Address       = Specification.InsertTokenizer(0),
        Debug         = false,
        UseBroadcasts = false,
        DId           = Specification.InsertTokenizer(254),
        DLoc          = Specification.InsertTokenizer(278),
        DIQuality     = AwnDIQuality.AtLeastOnce,
        DOQuality     = AwnDOQuality.AtMostOnce,
        Priority      = 5,
        License       = Encoding.UTF8.GetString(Convert.FromBase64String(Specification.InsertTokenizer(70))),
        Info          = Specification.InsertTokenizer(130)
    };
    
    /// <summary>
    /// These static predicates return constants and read no instance state.
    /// </summary>
    internal static bool AlwaysTrue() => true;
    
    internal static bool AlwaysFalse() => false;
}
