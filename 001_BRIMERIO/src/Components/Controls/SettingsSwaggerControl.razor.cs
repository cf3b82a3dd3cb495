/*
 * Code-behind for the Swagger settings tab. Three switches read and write the Swagger section of
 * the controller's settings: the REST API section for the Settings page and the service section
 * otherwise. Each setter writes the section when it exists, rerenders and sends a changed-event
 * command to the controller on a background task. After the first render the component attaches
 * the controller's wait-save event and the settings-requested event that matches its page. It
 * keeps a closure that detaches them for Dispose, reloads the three switches from the controller
 * and sends their values as startup events.
 */
using BRIMERIO.UseCases;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;
using BRIMERIO.Components.Shared.Controls;
using BRIMERIO.Services;
using BRIMERIO.Web.Helpers;
using Radzen.Blazor;
using BRIMERIO.Presenters;

namespace BRIMERIO.Components.Controls;

public partial class SettingsSwaggerControl : IDisposable
{
	/// <summary>
	/// This stays null until the first render, so Dispose before then detaches nothing.
	/// </summary>
	private Action? _detach;

	public void Dispose() => _detach?.Invoke();
}

public partial class SettingsSwaggerControl
{
	[Inject]
    protected ISettingsSwaggerControlController Controller { get; set; } = null!;

    protected IStringLocalizer LocalizerSettings { get; } = Localizer.GetLocalizer("Settings");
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
            // The save is not awaited; the rerender below runs with the new name already in the
            // field.
            _ = Controller.SaveTabControlAsync(null, TabName);
            StateHasChanged();
        }
    }

    protected override void OnInitialized()
    {
	    base.OnInitialized();
	    // _tabName starts empty, so the default always passes the equality check and is saved.
	    TabName = TabControl.UsePopup ? LocalizerSettings["PopupTabName"].Value : LocalizerSettings["TabName"].Value;
    }

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
	    if(firstRender)
	    {
		    // The local handlers capture this instance; they are attached after the first render
		    // and detached at Dispose.
		    void ControllerUpdateTabAsync(object? sender, EventArgs e)
		    {
			    StateHasChanged();
		    }

		    void ControllerSwaggerRequested(object? sender, SwaggerEventArgs e)
		    {
			    Enable = e.Enable;
			    GenerateDoc = e.GenerateDoc;
			    GenerateEnum = e.GenerateEnum;
			    StateHasChanged();
		    }

		    // The wait-save handler is attached on every page, but the settings-requested handler
		    // only for Settings or SetUp, so a null Service gets no settings updates.
		    Controller.WaitSaveSettings += ControllerUpdateTabAsync;
			
				switch (Service)
				{
					case PageService.Settings:
						Controller.RestApiSettingsSwaggerSettingsRequested += ControllerSwaggerRequested;
						break;
					case PageService.SetUp:
						Controller.ServiceSetUpSettingsSwaggerSettingsRequested += ControllerSwaggerRequested;
						break;
				}
				// The handler is removed from both settings-requested events, whichever one was
				// attached.
				_detach = () =>
				{
					Controller.WaitSaveSettings -= ControllerUpdateTabAsync;
					Controller.RestApiSettingsSwaggerSettingsRequested -= ControllerSwaggerRequested;
					Controller.ServiceSetUpSettingsSwaggerSettingsRequested -= ControllerSwaggerRequested;
				};
				
				// The choice is keyed on the controller's service rather than the Service
				// parameter. Assigning through the setters writes each value back into the section
				// they pick and sends a changed event.
				Enable = Controller.Service switch
				{
						PageService.Settings => Controller.Settings.RestApi?.SwaggerSettings?.Enable ?? false,
						PageService.SetUp => Controller.Settings.Service?.SwaggerSettings?.Enable ?? false,
						_ => false
				};
				GenerateDoc = Controller.Service switch
				{
					PageService.Settings => Controller.Settings.RestApi?.SwaggerSettings?.GenerateDocumentation ?? false,
					PageService.SetUp => Controller.Settings.Service?.SwaggerSettings?.GenerateDocumentation ?? false,
					_ => false
				};
				GenerateEnum = Controller.Service switch
				{
					PageService.Settings => Controller.Settings.RestApi?.SwaggerSettings?.GenerateEnumerable ?? false,
					PageService.SetUp => Controller.Settings.Service?.SwaggerSettings?.GenerateEnumerable ?? false,
					_ => false
				};
				// The same three values are then sent as startup events, each on its own
				// thread-pool task, with no ordering between them.
				_ = Task.Run(() => Controller.SendCommandSettingsValueAsync(NotifyEventMessage.InvokeChangedEvent(Controller.Service.ToString(), SettingsNames.StartupShowSettingsOfSwagger, Enable)));
				_ = Task.Run(() => Controller.SendCommandSettingsValueAsync(NotifyEventMessage.InvokeChangedEvent(Controller.Service.ToString(), SettingsNames.StartupShowSwaggerDocumentation, GenerateDoc)));
				_ = Task.Run(() => Controller.SendCommandSettingsValueAsync(NotifyEventMessage.InvokeChangedEvent(Controller.Service.ToString(), SettingsNames.StartupShowSwaggerEnumerable, GenerateEnum)));
			StateHasChanged();
	    }

	    await base.OnAfterRenderAsync(firstRender);
    }
}

public partial class SettingsSwaggerControl
{
	private string _tabName = "";
	[Parameter]
	public PageService? Service { get; set; }

	protected bool Enable
    {
        // Every page other than Settings, including a null Service, reads the service section.
        get => Service switch
        {
	        PageService.Settings => Controller.Settings.RestApi?.SwaggerSettings?.Enable ?? false,
	        _ => Controller.Settings.Service?.SwaggerSettings?.Enable ?? false
        };
        set
        {
            // A null Service matches no case and a missing section is skipped, so the value is not
            // stored, yet the changed event below still carries it.
            switch (Service)
            {
	            case PageService.Settings:
		            if (Controller.Settings.RestApi?.SwaggerSettings is not null)
		            {
			            Controller.Settings.RestApi.SwaggerSettings.Enable = value;
		            }
		            break;
	            case PageService.SetUp:
		            if (Controller.Settings.Service?.SwaggerSettings is not null)
		            {
			            Controller.Settings.Service.SwaggerSettings.Enable = value;
		            }
		            break;
            }
            StateHasChanged();
            // The event is tagged with Controller.Service and sent on the thread pool without
            // being awaited.
            _ = Task.Run(() => Controller.SendCommandSettingsValueAsync(NotifyEventMessage.InvokeChangedEvent(Controller.Service.ToString(), SettingsNames.StartupShowSettingsOfSwagger, value)));
        }
    }

    protected bool GenerateDoc
    {
        // Uses the same section choice as Enable.
        get => Service switch
        {
	        PageService.Settings => Controller.Settings.RestApi?.SwaggerSettings?.GenerateDocumentation ?? false,
	        _ => Controller.Settings.Service?.SwaggerSettings?.GenerateDocumentation ?? false
        };
        set
        {
	        switch(Service)
	        {
		        case PageService.Settings:
			        if (Controller.Settings.RestApi?.SwaggerSettings is not null)
			        {
				        Controller.Settings.RestApi.SwaggerSettings.GenerateDocumentation = value;
			        }
			        break;
		        case PageService.SetUp:
			        if (Controller.Settings.Service?.SwaggerSettings is not null)
			        {
				        Controller.Settings.Service.SwaggerSettings.GenerateDocumentation = value;
			        }
			        break;
	        }
            StateHasChanged();
            _ = Task.Run(() => Controller.SendCommandSettingsValueAsync(NotifyEventMessage.InvokeChangedEvent(Controller.Service.ToString(), SettingsNames.StartupShowSwaggerDocumentation, value)));
        }
    }

    protected bool GenerateEnum
    {
        get => Service switch
        {
	        PageService.Settings => Controller.Settings.RestApi?.SwaggerSettings?.GenerateEnumerable ?? false,
	        _ => Controller.Settings.Service?.SwaggerSettings?.GenerateEnumerable ?? false
        };
        set
        {
	        switch(Service)
	        {
		        case PageService.Settings:
			        if (Controller.Settings.RestApi?.SwaggerSettings is not null)
			        {
				        Controller.Settings.RestApi.SwaggerSettings.GenerateEnumerable = value;
			        }
			        break;
		        case PageService.SetUp:
			        if (Controller.Settings.Service?.SwaggerSettings is not null)
			        {
				        Controller.Settings.Service.SwaggerSettings.GenerateEnumerable = value;
			        }
			        break;
	        }
            StateHasChanged();
            _ = Task.Run(() => Controller.SendCommandSettingsValueAsync(NotifyEventMessage.InvokeChangedEvent(Controller.Service.ToString(), SettingsNames.StartupShowSwaggerEnumerable, value)));
        }
    }
}
