/*
 * Code-behind that lists cloud components. It subscribes to the controller's update event, starts
 * status polling after the first render, and rebuilds Clouds under a lock on each update. When the
 * platform is online and no cloud carries the Fail flag, only the first cloud with the Ok flag
 * contributes. Otherwise every cloud is visited, but only clouds whose status is exactly Ok add
 * their information components. A double click saves the chosen platform and reloads the page
 * through JavaScript.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;
using Microsoft.JSInterop;
using BRIMERIO.UseCases;
using Radzen;
using Radzen.Blazor;

namespace BRIMERIO.Components.Controls;

public partial class StatusCloudControl : IDisposable
{
	#region Properties

	protected List<InfoCloud> Clouds { get; } = [];

	protected IStringLocalizer LocCommon { get; } = Localizer.GetLocalizer("Common");
	private readonly object _paginationLock = new();

	#endregion

	#region Public and private methods

	public void Dispose()
	{
		Controller.UpdateInfoClouds -= OnUpdateInfoClouds;
		GC.SuppressFinalize(this);
	}

	protected override async Task OnAfterRenderAsync(bool firstRender)
	{
		if (firstRender)
		{
			AfterFirstRender();
		}

		await base.OnAfterRenderAsync(firstRender);
	}

	protected override void OnInitialized()
	{
		base.OnInitialized();
		Controller.UpdateInfoClouds += OnUpdateInfoClouds;
	}

	private void AfterFirstRender()
	{
		lock (_paginationLock)
		{
			_ = Task.Run(() => Controller.StartGetStatusClouds());
		}
	}

	private void OnUpdateInfoClouds()
	{
		lock (_paginationLock)
		{
			Clouds.Clear();

			if (Controller.Clouds.Count == 0)
			{
				InvokeAsync(StateHasChanged);
				return;
			}

			var platform = Controller.IsCloudOnline();
			// One failing cloud is enough to leave platform mode.
			if (platform && Controller.Clouds.Any(e => e.Status.HasFlag(UseCases.AppStatus.Fail)))
			{
				platform = false;
			}

			if (platform)
			{
				CloudStatusAndSettings(Controller.Clouds.FirstOrDefault(f => f.Status.HasFlag(UseCases.AppStatus.Ok)));
			}
			else
			{
				// False sorts first, so clouds that are not Ok are visited first, though
				// CloudStatusAndSettings adds nothing for them.
				foreach (var cloud in Controller.Clouds.OrderBy(c => c.Status == UseCases.AppStatus.Ok))
				{
					CloudStatusAndSettings(cloud);
				}
			}

			// The update comes from the polling task, so the rerender runs on the renderer's
			// dispatcher.
			InvokeAsync(StateHasChanged);
		}
	}

	protected async Task DblCloudStatusClicked(InfoCloud? item)
	{
		if (item is null)
		{
			return;
		}

		// Awaited, so a failed save reaches the caller instead of being lost with the task.
		await Task.Run(async () =>
		{
			await Controller.SavePlatformAsync(item.Name).ConfigureAwait(false);
			await Js.InvokeAsync<string>("location.reload");
		});
	}

	protected string GetStatusTextString(AppStatus stat)
	{
		// Every status other than Ok, including combined flags, reads as Offline.
		return stat == AppStatus.Ok ? LocCommon["Online"].Value : LocCommon["Offline"].Value;
	}

	private void CloudStatusAndSettings(Cloud e)
	{
		// This guards the FirstOrDefault result, which is null when no cloud has the Ok flag.
		if (e == null)
		{
			return;
		}

		if (e.Status != UseCases.AppStatus.Ok)
		{
			return;
		}
		Clouds.AddRange(e.Components.Where(c => c.IsInformation));
	}

	#endregion
}

public partial class StatusCloudControl
{
	/// <summary>Gets or sets the controller.</summary>
	/// <value>The controller.</value>
	[Inject]
	protected IStatusCloudControlController Controller { get; set; }

	/// <summary>Gets or sets the js runtime.</summary>
	/// <value>The js runtime.</value>
	[Inject]
	private IJSRuntime Js { get; set; }
}
