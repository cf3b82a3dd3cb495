/*
 * Code-behind for the DMS status tab. After the first render the stored tab name is restored, Dmss
 * gets a first fill from the controller's current list, and status polling starts. Each later
 * update replaces Dmss on the renderer's dispatcher with the list built by GetInfoDmss.
 * GetInfoDmss sorts components by their application and information flags into host ports, API and
 * platform. It adds online placeholders when a part is reported available but has no component,
 * and orders the results by Info.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;
using BRIMERIO.Components.Shared.Controls;
using BRIMERIO.UseCases;
using Radzen;
using Radzen.Blazor;

namespace BRIMERIO.Components.Controls;

public partial class StatusDmsControl : IDisposable
{
	#region Properties

	protected IStringLocalizer LocSettings { get; } = Localizer.GetLocalizer("Settings");
	protected List<InfoDms> Dmss { get; } = [];

	protected string TabName
	{
		get => _tabName;
		set
		{
			if (_tabName == value)
			{
				return;
			}

			_tabName = value;
			// The tab name is saved under the model name that ControllerAfterFirstRender later
			// uses to read it back.
			_ = Controller.SaveTabControlAsync(StatusDmsControlController.ModelNameString, TabName);
			StateHasChanged();
		}
	}

	#endregion

	#region Public and private methods

	public void Dispose()
	{
		Controller.UpdateInfoDmss -= OnUpdateInfoDmss;
		GC.SuppressFinalize(this);
	}

	protected override void OnAfterRender(bool firstRender)
	{
		if (firstRender)
		{
			_ = ControllerAfterFirstRender(Program.ControllerEnv.GetTabControlController(StatusDmsControlController.ModelNameString));
		}

		base.OnAfterRender(firstRender);
	}

	protected override void OnInitialized()
	{
		base.OnInitialized();
		Controller.UpdateInfoDmss += OnUpdateInfoDmss;
		// The default is assigned to the field so the setter does not save it over the stored name,
		// which is read only after the first render.
		_tabName = TabControl.UsePopup ? LocSettings["PopupTabName"].Value : LocSettings["TabName"].Value;
	}

	private void AfterFirstRender()
	{
		_ = Task.Run(() => Controller.StartGetStatusDmss());
	}

	/// <summary>
	/// Components are classed by two flags, and the first match of each kind wins. Application
	/// without information is the platform host port, neither flag is the API host port,
	/// information without application is the API, and both flags mark the platform.
	/// </summary>
	protected List<InfoDms> GetInfoDmss()
	{
		var result = new List<InfoDms>();
		var tmp = Controller.Dmss.Select(e =>
		{
			var infoDms = new InfoDms
			{
				Name = e.Name,
				Id = e.Id,
				IsAvailable = e.IsAvailable,
				IsNetConnection = e.IsNetConnection,
				IsApiAvailable = e.IsApiAvailable,
				IsApplicationAvailable = e.IsApplicationAvailable,
				IsUserAuthenticated = e.IsUserAuthenticated,
				Info = e.Info
			};

			if (e.Components == null)
			{
				return infoDms;
			}

			infoDms.DmsPlatformHostPort = e.Components.FirstOrDefault(c => c is { IsApplication: true, IsInformation: false });
			infoDms.DmsApiHostPort = e.Components.FirstOrDefault(c => c is { IsApplication: false, IsInformation: false });

			infoDms.Api = e.Components.FirstOrDefault(c => c is { IsApplication: false, IsInformation: true });
			// A placeholder API, shown online with the default API version, is made only when the
			// DMS reports its API available.
			if (infoDms.IsApiAvailable && infoDms.Api is null)
			{
				infoDms.Api = new Instance
				{
					Name = "" + LocSettings["Dms"] + " API",
					Status = AppStatus.Ok,
					StatusText = LocCommon["Online"].Value,
					Version = "v" + ApiVersion.Default
				};
			}
			// Platform stays null when the application is not available.
			if (!infoDms.IsApplicationAvailable)
			{
				return infoDms;
			}

			infoDms.Platform = e.Components.FirstOrDefault(c => c is { IsApplication: true, IsInformation: true });
			infoDms.Platform ??= new Instance
			{
				Name = "" + LocSettings["Dms"] + " Платформа",
				Status = AppStatus.Ok,
				StatusText = LocCommon["Online"].Value,
				Version = ""
			};
			return infoDms;
		});

		// OrderBy is stable, so entries with equal Info keep the controller's order.
		var infoDmsSorted = tmp.OrderBy(e => e.Info);
		result.AddRange(infoDmsSorted);

		return result;
	}

	private void OnUpdateInfoDmss()
	{
		// Replaces the whole list on each update, discarding entries added by
		// DmsStatusAndSettings. The update comes from the polling task, so the list is replaced and
		// rerendered on the renderer's dispatcher.
		InvokeAsync(() =>
		{
			Dmss.Clear();
			Dmss.AddRange(GetInfoDmss());
			StateHasChanged();
		});
	}

	private async Task ControllerAfterFirstRender(string? tabName)
	{
		if (string.IsNullOrWhiteSpace(tabName))
		{
			TabName = TabControl.UsePopup ? LocSettings["PopupTabName"].Value : LocSettings["TabName"].Value;
		}
		else
		{
			_tabName = tabName;
		}
		StateHasChanged();

		// When online, only the first available DMS is added, or none if none is available. When
		// offline, all of them are added, available ones first.
		var platform = Controller.IsDmsOnline();
		if (platform)
		{
			DmsStatusAndSettings(Controller.Dmss.FirstOrDefault(d => d.IsAvailable));
		}
		else
		{
			foreach (var dms in Controller.Dmss.OrderBy(d => !d.IsAvailable))
			{
				DmsStatusAndSettings(dms);
			}
		}
		// This yields back to OnAfterRender, so polling starts in a later continuation, after the
		// first fill above.
		await Task.Yield();
		AfterFirstRender();
	}

	private void DmsStatusAndSettings(Dms? e)
	{
		if (e == null)
		{
			return;
		}

		if (e.Components is null)
		{
			return;
		}

		// One offline instance object is shared as both Api and Platform.
		if (!e.IsAvailable)
		{
			var rr = new Instance
			{
				Name = "Dms",
				Status = AppStatus.Fail,
				StatusText = LocCommon["Offline"].Value,
				Version = ""
			};

			Dmss.Add(new InfoDms
			{
				Name = e.Name,
				Id = e.Id,
				IsAvailable = false,
				IsNetConnection = false,
				IsApiAvailable = false,
				IsApplicationAvailable = false,
				IsUserAuthenticated = false,
				Api = rr,
				Platform = rr,
				Info = e.Info
			});
			StateHasChanged();
			return;
		}

		var dmsInfo = new InfoDms
		{
			Name = e.Name,
			Id = e.Id,
			IsAvailable = e.IsAvailable,
			IsNetConnection = e.IsNetConnection,
			IsApiAvailable = e.IsApiAvailable,
			IsApplicationAvailable = e.IsApplicationAvailable,
			IsUserAuthenticated = e.IsUserAuthenticated,
			Info = e.Info
		};

		var componentInfos = e.Components!.Where(c => c.IsInformation);
		// The filter result is materialized once, so the length check and the loop below do not
		// rerun it.
		var instances = componentInfos as Instance[] ?? componentInfos.ToArray();
		if (instances.Length == 0)
		{
			// This is reached only for available DMSs, so the single fallback instance is always
			// Ok and Online.
			instances =
			[
				new Instance
				{
					Name = e.Name,
					Status = e.IsAvailable ? AppStatus.Ok : AppStatus.Fail,
					StatusText = e.IsAvailable ? LocCommon["Online"].Value : LocCommon["Offline"].Value,
					Version = ""
				}
			];
		}

		foreach (var component in instances)
		{
			// The first component flagged as API, or as application, is taken, and only when the
			// DMS reports that part available.
			if (dmsInfo.IsApiAvailable && (dmsInfo.Api == null) && component.IsApi)
			{
				dmsInfo.Api = component;
			}
			if (dmsInfo.IsApplicationAvailable && (dmsInfo.Platform == null) && component.IsApplication)
			{
				dmsInfo.Platform = component;
			}
		}

		Dmss.Add(dmsInfo);
		StateHasChanged();
	}

	#endregion
}

public partial class StatusDmsControl
{
	/// <summary>Gets or sets the controller.</summary>
	/// <value>The controller.</value>
	[Inject]
	protected IStatusDmsControlController Controller { get; set; }
	private string _tabName = "";
}
