using System.Timers;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;
using Microsoft.JSInterop;
using BRIMERIO.UseCases;
using Radzen;
using Radzen.Blazor;
using Timer = System.Timers.Timer;

namespace BRIMERIO.Components.Controls;

public partial class StatusEquipmentControl : IDisposable
{
	#region Properties

	protected List<InfoModule> _infoEquipmentManagerModules { get; set; } = [];

	#endregion

	#region Public and private methods

	public void Dispose()
	{
		_timer.Dispose();
		Controller.Dispose();
		GC.SuppressFinalize(this);
	}

	protected override async Task OnAfterRenderAsync(bool firstRender)
	{
		if (firstRender)
		{
			// The result is discarded on purpose; only the module initialization below is awaited
			// before the timer starts.
			_ = Controller.GetFullInformationInstance();
			await Controller.InitializeInfoModuleAsync(Js);
			_timer.AutoReset = true;
			_timer.Elapsed += OnTimedEvent;
			// Polls every 2 seconds on a thread-pool thread.
			_timer.Interval = 2000;
			_timer.Start();
			StateHasChanged();
		}
	}

	private void OnTimedEvent(object sender, ElapsedEventArgs e)
	{
		// The timer is stopped while it works so a slow pass cannot overlap the next tick; every
		// path restarts it.
		_timer.Stop();
		if (Controller.Modules.Count == 0)
		{
			_timer.Start();
			return;
		}
		// Not awaited, so the list below is built from the modules as they stand now, before the
		// reload finishes.
		Controller.ReloadLinkInfoModuleAsync();
		// Elapsed fires off the render thread, so the list is rebuilt and rerendered through
		// InvokeAsync, never while a render reads it.
		InvokeAsync(() =>
		{
			CreateInfoEquipmentManagerModule();
			StateHasChanged();
		});

		_timer.Start();
	}

	private void CreateInfoEquipmentManagerModule()
	{
		_infoEquipmentManagerModules.Clear();
		foreach (var module in Controller.InfoModules)
		{
			// Modules with no application information are left out of the display.
			if (module.InformationApplication == null)
			{
				continue;
			}

			_infoEquipmentManagerModules.Add(module);
		}
	}

	#endregion
}

public partial class StatusEquipmentControl
{
	/// <summary>Gets the controller.</summary>
	/// <value>The controller.</value>
	[Inject]
	protected IStatusEquipmentControlController Controller { get; private set; }

	/// <summary>Gets the localizer.</summary>
	/// <value>The localizer.</value>
	[Inject]
	protected IStringLocalizerFactory Localizer { get; private set; }

	/// <summary>Gets the js runtime.</summary>
	/// <value>The js runtime.</value>
	[Inject]
	private IJSRuntime Js { get; set; }

	/// <summary>The timer.</summary>
	private readonly Timer _timer = new();
}
