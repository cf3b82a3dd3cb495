/*
 * Fetches the configuration text on request. GetConfigInternal sends a config query on the order
 * service and then waits up to five seconds on the shared _waiter. Meanwhile the order receive
 * loop routes the reply through OrderServiceReceived into HandleConfigFromAwn, which reads the
 * delivered file into _configResult, deletes the file and sets the waiter. The two methods
 * exchange data only through _configResult and _waiter.
 */
using AxoNet.AwnCore;
using AxoNet.AwnCore.Exceptions;
using AxoNet.AwnCore.Interfaces;
using ErrorOr;
using Microsoft.Extensions.Logging;
using BRIMERIO.Application.Events;
using BRIMERIO.Application.Extensions;
using BRIMERIO.Application.Helper;
using BRIMERIO.Application.Interfaces.Infrastructure;
using BRIMERIO.Application.Interfaces.Platform;
using System.Text;
using BRIMERIO.Application.PluginInterfaces.Mappings;
using BRIMERIO.Application.PluginInterfaces.Features.Cloud;
using BRIMERIO.Application.PluginInterfaces.Features.WelteLin;
using BRIMERIO.Application.PluginInterfaces.Repository;
using BRIMERIO.Application.PluginInterfaces.Repository.Dms;
using BRIMERIO.Application.Tracking;
using BRIMERIO.Application.TrackingModel;
using BRIMERIO.Core.Domain;
using BRIMERIO.PublicModels.Enums;
using BRIMERIO.PublicModels.Notification;
using MvvmGen.Events;
using AwnSend = AxoNet.AwnCore.AwnSend;

namespace BRIMERIO.Plugins.EvbeRio;

public partial class EvbeRio : IEvbeRio
{
    private async Task<string?> GetConfigInternal(bool allKnownServices)
    {
        // Cleared first so that a timeout, or a reply without a readable file, yields null instead
        // of the text from an earlier call.
        _configResult = null;
        try
        {
            // The answer does not come back from this call; it arrives later on the order receive
            // loop. If the query itself throws, for example while disconnected, the method returns
            // null at once.
            await _orderService.DoSimpleQueryAsync(allKnownServices ? AwnReferenceId.RefConfigFull : AwnReferenceId.RefConfigActive, string.Empty, AwnDateTime.NotUsed, 0);
        }
        catch (Exception ex)
        {
            _logger.LogError("query for config failed: {ex}", ex.Message);
            return null;
        }

        _logger.LogDebug("waiting for config");
        // Returns true only once HandleConfigFromAwn calls Set. While the order service is not
        // connected no reply can arrive, so the call ends in the timeout branch.
        if (await _waiter.WaitAsync(TimeSpan.FromSeconds(5)))
        {
            _logger.LogDebug("waiting done, config received");
            return _configResult;
        }

        _logger.LogError("timeout waiting for config");
        return null;
    }

    private async Task HandleConfigFromAwn(IAwnSend receive)
    {
        if (receive.Data is IAwnFile awnFile)
        {
            if (File.Exists(awnFile.FileName))
            {
                // Encoding.Unicode decodes the file as UTF-16 little-endian.
                var config = await File.ReadAllTextAsync(awnFile.FileName, Encoding.Unicode);
                _configResult = config;
                _logger.LogDebug("ReadFromFile {num} characters from {fileName}",
                    _configResult.Length, awnFile.FileName);
                // The file is deleted after reading, so each reply file is consumed once.
                File.Delete(awnFile.FileName);
            }
        }
        _logger.LogDebug("config received, set waiter");
        // Set also runs when no file came with the reply, so the waiting caller still wakes and
        // returns the null left by GetConfigInternal.
        _waiter.Set();
    }
}
